/*
 * Adds BinaryWriter and BinaryReader extensions that store Ray, Vector3 and Quaternion as
 * consecutive 32-bit floats. A Vector3 is x, y, z; a Ray is origin then direction (24 bytes); a
 * Quaternion is w, x, y, z (16 bytes). Each Read method consumes fields in the order its Write
 * produced them.
 */
using System.IO;
using UnityEngine;

/// <summary> 針對C#的系統內建函式庫，所額外新增的擴充函式。 </summary>
static class SystemExtension
{
	#region Ray

	public static void Write(this BinaryWriter writer, Ray ray)
	{
		writer.Write(ray.origin);

		writer.Write(ray.direction);
	}

	public static Ray ReadRay(this BinaryReader reader)
	{
		// Object initializers run in the order written, so origin is read before direction,
		// matching Write.
		Ray ray = new Ray {
			origin = reader.ReadVector3(),

			direction = reader.ReadVector3()
		};

		return ray;
	}

	#endregion

	#region Vector3


	public static void Write(this BinaryWriter writer, Vector3 vector3)
	{
		writer.Write(vector3.x);

		writer.Write(vector3.y);

		writer.Write(vector3.z);
	}

	public static Vector3 ReadVector3(this BinaryReader reader)
	{
		Vector3 vector3;

		vector3.x = reader.ReadSingle();

		vector3.y = reader.ReadSingle();

		vector3.z = reader.ReadSingle();

		return vector3;
	}

	#endregion

	#region Quaternion


	/// <summary>
	/// w is written first, before x, y and z, and ReadQuaternion must keep that same order.
	/// </summary>
	public static void Write(this BinaryWriter writer, Quaternion quaternion)
	{
		writer.Write(quaternion.w);

		writer.Write(quaternion.x);

		writer.Write(quaternion.y);

		writer.Write(quaternion.z);
	}

	public static Quaternion ReadQuaternion(this BinaryReader reader)
	{
		Quaternion quaternion;

		quaternion.w = reader.ReadSingle();

		quaternion.x = reader.ReadSingle();

		quaternion.y = reader.ReadSingle();

		quaternion.z = reader.ReadSingle();

		return quaternion;
	}

	#endregion
}
