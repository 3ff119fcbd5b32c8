/*
 * Holds material data as a WeaponParameter tree, where each option lists per-level Level, Gold and
 * Count requirements.
 */
using System;
using UnityEngine;

namespace Ixvirex
{
	[Serializable]
	public class Data_Material : DataUnit, ISerializationCallbackReceiver
	{
		public WeaponParameter Parameter;

		/// <summary>
		/// Both serialization callbacks are empty, so Unity serializes the nested arrays with no
		/// extra steps.
		/// </summary>
		public void OnAfterDeserialize()
		{

		}

		public void OnBeforeSerialize()
		{

		}

		[Serializable]
		public class WeaponParameter
		{
			public string Id;
			public string WeaponType;
			public ParamOption[] ParamOptions;
		}

		[Serializable]
		public class ParamOption
		{
			public string Option;
			public LevelRequirement[] Levels;
		}

		[Serializable]
		public class LevelRequirement
		{
			public int Level;
			public int Gold;
			public int Count;
		}
	}
}
