/*
 * Parses a binary animation blob into images, per-frame lists of placed elements, and named
 * sections. A running byte offset is threaded through the parse. Each record constructor starts
 * reading at a given offset and reports, through an out parameter, how many bytes it consumed; the
 * caller adds that count to its offset. SuperAnimFile keeps one table of live elements keyed by id
 * across all frames. For each frame it applies that frame's removes, adds and moves to the table,
 * then copies the table into the frame. Moves clone elements so that earlier frames keep their old
 * transforms, and they link each element to its successor in the next frame.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using UnityEngine;
using UnityEngine.UI;

namespace SuperAnimation
{
	/// <summary>
	/// Image record layout: a 2-byte name length, the ASCII name, 2-byte width and height, four
	/// 4-byte matrix entries, then two 2-byte offsets.
	/// </summary>
	public class SuperAnimImage
	{
		private string mName;
		private int mWidth;
		private int mHeight;
		private Matrix4x4 mMatrix;

		internal SuperAnimImage(byte[] data, int start, out int length)
		{
			// length first holds the start offset so that the final subtraction yields the number
			// of bytes consumed.
			length = start;

			mName = System.Text.Encoding.ASCII.GetString(data, start + 2,
				System.BitConverter.ToUInt16(data, start));
			// ASCII decoding gives one char per byte, so the name length equals the number of name
			// bytes read.
			start += mName.Length + 2;

			mWidth = System.BitConverter.ToInt16(data, start);
			start += 2;
			mHeight = System.BitConverter.ToInt16(data, start);
			start += 2;

			mMatrix = Matrix4x4.identity;
			// Each 4-byte entry is divided by 20 << 16 = 1310720, so a raw value of 1310720
			// becomes 1.0. The two off-diagonal entries are negated.
			mMatrix.m00 = System.BitConverter.ToInt32(data, start) / (float)(20 << 16);
			start += 4;
			mMatrix.m01 = -System.BitConverter.ToInt32(data, start) / (float)(20 << 16);
			start += 4;
			mMatrix.m10 = -System.BitConverter.ToInt32(data, start) / (float)(20 << 16);
			start += 4;
			mMatrix.m11 = System.BitConverter.ToInt32(data, start) / (float)(20 << 16);
			start += 4;
			// Both operands are integers, so the division truncates before the result is stored as
			// a float: a raw 45 gives 2, not 2.25.
			mMatrix.m02 = System.BitConverter.ToInt16(data, start) / 20;
			start += 2;
			mMatrix.m12 = System.BitConverter.ToInt16(data, start) / 20;
			start += 2;

			length = start - length;
		}

		public string Name { get { return mName; } }
		public int Width { get { return mWidth; } }
		public int Height { get { return mHeight; } }
		public Matrix4x4 Matrix { get { return mMatrix; } }
	}

	/// <summary>
	/// Holds one frame's copy of the live element table, in ascending id order.
	/// </summary>
	public class SuperAnimFrame
	{
		public List<SuperAnimFrameDetail> Details = new List<SuperAnimFrameDetail>();

		/// <summary>
		/// Returns the index of the first element with the same id and resource id, or -1 if there
		/// is none.
		/// </summary>
		internal int SearchDetail(SuperAnimFrameDetail detail)
		{
			return Details.FindIndex(detail.GetSearchPredicate());
		}
	}

	/// <summary>
	/// One placed element: its id, resource index, current transform and color, plus a link to the
	/// matching element in the following frame.
	/// </summary>
	public class SuperAnimFrameDetail
	{
		private int mId;
		private int mResId;
		private SuperAnimFrameDetail mNextFrameDetail;
		private Matrix4x4 mMatrix = Matrix4x4.identity;
		private UnityEngine.Color mColor = UnityEngine.Color.white;

		/// <summary>
		/// Used by Clone. It also copies the next-frame link, so a clone starts out linked wherever
		/// its source was.
		/// </summary>
		private SuperAnimFrameDetail(SuperAnimFrameDetail detail)
		{
			this.mId = detail.Id;
			this.mResId = detail.ResId;
			this.mMatrix = detail.Matrix;
			this.mColor = detail.Color;
			this.mNextFrameDetail = detail.DetailInNextFrame;
		}

		internal SuperAnimFrameDetail(byte[] data, int start, out int length)
		{
			length = start;

			// The record is 3 bytes: a 2-byte id masked to its low 11 bits, then a 1-byte resource
			// id. For example, 0x0805 yields id 5.
			mId = System.BitConverter.ToUInt16(data, start);
			mId &= 0x7FF;
			start += 2;
			mResId = data[start];
			start++;

			length = start - length;
		}

		public int Id { get { return mId; } }
		public int ResId { get { return mResId; } }
		public Matrix4x4 Matrix { get { return mMatrix; } }
		public Color Color { get { return mColor; } }
		public SuperAnimFrameDetail DetailInNextFrame { get { return mNextFrameDetail; } }

		/// <summary>
		/// Matrix and color are ignored, so an element that has moved still matches its earlier
		/// self.
		/// </summary>
		private bool CompareDetail(SuperAnimFrameDetail detail)
		{
			return this.mId == detail.Id && this.mResId == detail.ResId;
		}

		internal void SetMatrix(ref Matrix4x4 matrix)
		{
			mMatrix = matrix;
		}

		internal void SetColor(ref Color color)
		{
			mColor = color;
		}

		internal void SetNextFrameDetail(SuperAnimFrameDetail detail)
		{
			mNextFrameDetail = detail;
		}

		internal static SuperAnimFrameDetail Clone(SuperAnimFrameDetail source)
		{
			return new SuperAnimFrameDetail(source);
		}

		internal Predicate<SuperAnimFrameDetail> GetSearchPredicate()
		{
			return new Predicate<SuperAnimFrameDetail>(CompareDetail);
		}
	}

	public class SuperAnimSection
	{
		private string mName;
		private int mStartFrame;
		private int mEndFrame;
		private SuperAnimSection mNextSection;

		/// <summary>
		/// The section starts at the frame whose record contains it. EndFrame and NextSection are
		/// filled in by SuperAnimFile after all frames are read.
		/// </summary>
		internal SuperAnimSection(byte[] data, int start, out int length, int frame)
		{
			length = start;

			this.mName = System.Text.Encoding.ASCII.GetString(data, start + 2,
				System.BitConverter.ToUInt16(data, start));
			start += Name.Length + 2;
			this.mStartFrame = frame;

			length = start - length;
		}

		public string Name { get { return mName; } }
		public int StartFrame { get { return mStartFrame; } }
		public int EndFrame { get { return mEndFrame; } internal set { mEndFrame = value; } }
		public SuperAnimSection NextSection { get { return mNextSection; } }

		internal void SetNextSection(SuperAnimSection section)
		{
			mNextSection = section;
		}

		public override string ToString()
		{
			return mName;
		}
	}

	public class SuperAnimFile
	{
		/// <summary>
		/// The first 4 bytes of the data must equal this value, or parsing stops.
		/// </summary>
		private const uint SUPER_ANIM_FILE_TOKEN = 0x2E53414D;
		private const int SUPER_ANIM_VERSION = 1;

		/// <summary>
		/// Bits in each frame's leading byte that say which blocks follow. The blocks are read in
		/// declaration order: removes, adds, moves, section.
		/// </summary>
		[Flags]
		private enum FrameFlag : byte
		{
			Null = 0,
			Removes = 1,
			Adds = 1 << 1,
			Moves = 1 << 2,
			Section = 1 << 3,
		}

		/// <summary>
		/// Bits 11 to 14 of a move's 2-byte header. The low 11 bits carry the element id.
		/// </summary>
		[Flags]
		private enum FrameMovesFlag : ushort
		{
			Null = 0,
			LongCoords = 1 << 11,
			Matrix = 1 << 12,
			Color = 1 << 13,
			Rotate = 1 << 14,
		}

		private int mVersion;

		private int mAnimationRate;
		private int mX;
		private int mY;
		private int mWidth;
		private int mHeight;
		private int mStartFrame;
		private int mEndFrame;

		private bool mInitialized;

		private ReadOnlyCollection<SuperAnimImage> mImages;
		private ReadOnlyCollection<SuperAnimFrame> mFrames;
		private ReadOnlyCollection<SuperAnimSection> mSections;

		/// <summary>
		/// -1 marks header fields that have not been read. They keep that value if parsing stops
		/// early.
		/// </summary>
		private SuperAnimFile()
		{
			mVersion = -1;

			mAnimationRate = 0;
			mX = -1;
			mY = -1;
			mWidth = -1;
			mHeight = -1;
			mStartFrame = -1;
			mEndFrame = -1;

			mInitialized = false;
		}

		/// <summary>
		/// A wrong token or version returns early. Any exception, such as reading past the end of
		/// data, is caught. In both cases Initialized stays false and the collections stay null.
		/// </summary>
		public SuperAnimFile(byte[] data)
			: this()
		{
			try
			{
				int start = 0;

				if (System.BitConverter.ToUInt32(data, start) != SUPER_ANIM_FILE_TOKEN) return;
				start += 4;

				// mVersion is assigned before the comparison, so Version reports the value found
				// even when it does not match.
				if ((mVersion = System.BitConverter.ToInt32(data, start)) != SUPER_ANIM_VERSION) return;
				start += 4;

				//帧速率
				mAnimationRate = data[start];
				start++;
				//X坐标
				mX = System.BitConverter.ToInt32(data, start) / 20;
				start += 4;
				//Y坐标
				mY = System.BitConverter.ToInt32(data, start) / 20;
				start += 4;
				//宽度
				mWidth = System.BitConverter.ToInt32(data, start) / 20;
				start += 4;
				//高度
				mHeight = System.BitConverter.ToInt32(data, start) / 20;
				start += 4;

				int length;
				ushort count;

				List<SuperAnimImage> images = new List<SuperAnimImage>();
				List<SuperAnimFrame> frames = new List<SuperAnimFrame>();
				List<SuperAnimSection> sections = new List<SuperAnimSection>();

				//图片相关数据
				count = System.BitConverter.ToUInt16(data, start);
				start += 2;
				for (int i = 0; i < count; i++)
				{
					SuperAnimImage image = new SuperAnimImage(data, start, out length);
					images.Add(image);
					start += length;
				}

				// Persists across frames. It is sorted by id, so each frame's copy lists elements
				// in id order.
				SortedList<int, SuperAnimFrameDetail> details =
					new SortedList<int, SuperAnimFrameDetail>();

				//总帧数
				count = System.BitConverter.ToUInt16(data, start);
				start += 2;
				mStartFrame = 0;
				// A count of 0 leaves EndFrame at -1.
				mEndFrame = count - 1;

				//帧数据
				for (int i = 0; i < count; i++)
				{
					//一帧的数据
					SuperAnimFrame frame = new SuperAnimFrame();

					FrameFlag flags = (FrameFlag)data[start];
					start++;

					//REMOVES [该帧]有多少图片元素 x 用的 ID
					if ((flags & FrameFlag.Removes) != 0)
					{
						int n = data[start];
						start++;

						for (int j = 0; j < n; j++)
						{
							// Removing an id that is not present does nothing.
							details.Remove(System.BitConverter.ToUInt16(data, start));
							start += 2;
						}
					}

					//ADDS [该帧]元素 1, 用的ID 1, 用的资源ID e, 相对上一帧此元素的矩阵 转巡为2
					if ((flags & FrameFlag.Adds) != 0)
					{
						int n = data[start++];

						for (int j = 0; j < n; j++)
						{
							SuperAnimFrameDetail detail1 = new SuperAnimFrameDetail(data, start, out length);
							SuperAnimFrameDetail detail2;

							// Re-adding an existing id keeps only the previous matrix. Color
							// resets to white and the next-frame link is empty.
							if (details.TryGetValue(detail1.Id, out detail2))
							{
								Matrix4x4 matrix = detail2.Matrix;
								detail1.SetMatrix(ref matrix);
							}

							details[detail1.Id] = detail1;
							start += length;
						}
					}

					//MOVES [该帧]有多少动作 x
					if ((flags & FrameFlag.Moves) != 0)
					{
						int n = data[start];
						start++;

						for (int j = 0; j < n; j++)
						{
							// Example: header 0x5003 carries the Rotate and Matrix flags with id
							// 3. When both are set, Matrix wins when reading.
							uint scripts32 = System.BitConverter.ToUInt16(data, start);
							start += 2;
							FrameMovesFlag flags2 = (FrameMovesFlag)(ushort)(scripts32
								& (uint)(FrameMovesFlag.Matrix | FrameMovesFlag.Color | FrameMovesFlag.Rotate
								| FrameMovesFlag.LongCoords));
							scripts32 &= (uint)FrameMovesFlag.LongCoords - 1;

							SuperAnimFrameDetail detail1, detail2;

							// Moves for an id not currently present are skipped together with their
							// payload bytes, so the following moves are read from the right
							// offset.
							if (!details.TryGetValue((int)scripts32, out detail1))
							{
								// Example: Rotate plus Color with short coordinates skips 2 + 4 +
								// 4 = 10 bytes.
								start += ((flags2 & FrameMovesFlag.Matrix) != 0 ? 16
									: (flags2 & FrameMovesFlag.Rotate) != 0 ? 2 : 0)
									+ ((flags2 & FrameMovesFlag.LongCoords) != 0 ? 8 : 4)
									+ ((flags2 & FrameMovesFlag.Color) != 0 ? 4 : 0);
								continue;
							}

							// Clone before modifying, so the object already stored in earlier
							// frames keeps its old matrix and color.
							detail1 = SuperAnimFrameDetail.Clone(detail1);
							details[(int)scripts32] = detail1;

							Matrix4x4 matrix1 = Matrix4x4.identity;
							Matrix4x4 matrix2 = Matrix4x4.identity;

							if ((flags2 & FrameMovesFlag.Matrix) != 0)
							{
								// Each entry is divided by 65536, so a raw value of 65536 becomes
								// 1.0.
								matrix1.m00 = System.BitConverter.ToInt32(data, start) / (float)(1 << 16);
								start += 4;
								matrix1.m01 = -System.BitConverter.ToInt32(data, start) / (float)(1 << 16);
								start += 4;
								matrix1.m10 = -System.BitConverter.ToInt32(data, start) / (float)(1 << 16);
								start += 4;
								matrix1.m11 = System.BitConverter.ToInt32(data, start) / (float)(1 << 16);
								start += 4;
							}
							else if ((flags2 & FrameMovesFlag.Rotate) != 0)
							{
								// The raw value divided by 1000 is the angle passed to Sin and
								// Cos. A raw 1571 gives roughly sin 1 and cos 0.
								var radian = System.BitConverter.ToInt16(data, start) / 1000f;
								start += 2;

								float sin = UnityEngine.Mathf.Sin(radian);
								float cos = UnityEngine.Mathf.Cos(radian);

								matrix1.m00 = cos;
								matrix1.m01 = sin;
								matrix1.m10 = -sin;
								matrix1.m11 = cos;
							}
                            // Translation is always present: two 4-byte values with LongCoords,
                            // otherwise two 2-byte values. Both are divided by 20 as floats.
                            if ((flags2 & FrameMovesFlag.LongCoords) != 0)
                            {
                                matrix2.m02 = System.BitConverter.ToInt32(data, start) / 20f;
                                start += 4;
                                matrix2.m12 = System.BitConverter.ToInt32(data, start) / 20f;
                                start += 4;
                            }
                            else
                            {
                                matrix2.m02 = System.BitConverter.ToInt16(data, start) / 20f;
                                start += 2;
                                matrix2.m12 = System.BitConverter.ToInt16(data, start) / 20f;
                                start += 2;
                            }

                            // Translation times the linear part applies the linear part first,
                            // then the offset. The result replaces the element's previous matrix
                            // rather than composing with it.
                            matrix2 = matrix2 * matrix1;
                            detail1.SetMatrix(ref matrix2);

							// Without this flag the clone keeps the color it had before the move.
							if ((flags2 & FrameMovesFlag.Color) != 0)
							{
								UnityEngine.Color color;

								color.r = data[start] / 255f;
								start++;
								color.g = data[start] / 255f;
								start++;
								color.b = data[start] / 255f;
								start++;
								color.a = data[start] / 255f;
								start++;

								detail1.SetColor(ref color);
							}

							// The previous frame's matching element is replaced by a clone that
							// points to detail1, so the original object, which may also sit in
							// older frames, is left untouched. Then the element two frames back is
							// repointed to that clone so the chain stays continuous. length is
							// reused here to hold the found index.
							if (i <= 0) continue;
							if ((length = frames[i - 1].SearchDetail(detail1)) < 0) continue;
							detail2 = frames[i - 1].Details[length];
                            detail2 = SuperAnimFrameDetail.Clone(detail2);
                            detail2.SetNextFrameDetail(detail1);
							frames[i - 1].Details[length] = detail2;
							if (i <= 1) continue;
							if ((length = frames[i - 2].SearchDetail(detail1)) < 0) continue;
							frames[i - 2].Details[length].SetNextFrameDetail(detail2);
						}
					}

					//Action [该帧]有动作帧数据， 用来处理动作, 没有此标志则没有
					if ((flags & FrameFlag.Section) != 0)
					{
						// The section record follows the frame's element blocks.
						sections.Add(new SuperAnimSection(data, start, out length, i));
						start += length;
					}

					// Taken after all blocks are applied, so the frame reflects its removes, adds
					// and moves.
					frame.Details.AddRange(details.Values);
					frames.Add(frame);
				}

				// Example: sections starting at frames 0, 10 and 25, with EndFrame 39, end at 9,
				// 24 and 39. Their NextSection links run 0 to 10 to 25 and back to 0. A single
				// section links to itself.
				sections.Sort(SortSection);
				if (sections.Count > 0)
				{
					sections[0].EndFrame = EndFrame;
					sections[0].SetNextSection(sections[0]);
					for (int i = 1; i < sections.Count; i++)
					{
						sections[i - 1].EndFrame = sections[i].StartFrame - 1;
						sections[i - 1].SetNextSection(sections[i]);
						sections[i].EndFrame = EndFrame;
						sections[i].SetNextSection(sections[0]);
					}
				}

				this.mImages = images.AsReadOnly();
				this.mFrames = frames.AsReadOnly();
				this.mSections = sections.AsReadOnly();
				this.mInitialized = true;
			}
			catch (Exception)
			{
			}
		}

		public int Version { get { return mVersion; } }

		public int AnimationRate { get { return mAnimationRate; } }
		public int X { get { return mX; } }
		public int Y { get { return mY; } }
		public int Width { get { return mWidth; } }
		public int Height { get { return mHeight; } }
		public int StartFrame { get { return mStartFrame; } }
		public int EndFrame { get { return mEndFrame; } }

		public bool Initialized { get { return mInitialized; } }

		public ReadOnlyCollection<SuperAnimImage> Images { get { return mImages; } }
		public ReadOnlyCollection<SuperAnimFrame> Frames { get { return mFrames; } }
		public ReadOnlyCollection<SuperAnimSection> Sections { get { return mSections; } }

		/// <summary>
		/// Returns the first section whose name matches exactly, or null if none does. mSections is
		/// assigned only after a successful parse.
		/// </summary>
		internal SuperAnimSection GetSection(string name)
		{
			for (int i = 0; i < mSections.Count; i++)
			{
				if (mSections[i].Name.Equals(name))
				{
					return mSections[i];
				}
			}

			return null;
		}

		public override string ToString()
		{
			return string.Format(
				"Version: {0}, FrameRate: {1}, Pos: ({2}, {3}), Size: ({4}, {5}), Frames: ({6}, {7})",
                mVersion, mAnimationRate, mX, mY, mWidth, mHeight, mStartFrame, mEndFrame);
		}

		/// <summary>
		/// Null entries sort after non-null ones; otherwise sections are ordered by StartFrame.
		/// </summary>
		private static int SortSection(SuperAnimSection a, SuperAnimSection b)
		{
			if (a == null)
			{
				if (b == null) return 0;

				return 1;
			}

			if (b == null)
			{
				if (a == null) return 0;

				return -1;
			}

			return a.StartFrame.CompareTo(b.StartFrame);
		}
	}
}
