/*
 * Two lazy singleton bases share one static instance per closed generic type. The plain version
 * creates its instance on first access. The MonoBehaviour version searches the loaded scene
 * objects on each access while the instance is still null, and reports failed searches.
 */
namespace Ixvirex
{
	public class SingletonBase<T> where T : new()
	{
		private static T mInstance = default(T);

		public static T Instance
		{
			get
			{
				if (mInstance == null)
				{
					//fix IL2CPP bug, use default variable for new()
					T defaultVal = default(T);
					// For a value-type T, default(T) is not null and is used directly. For a
					// reference type, a new instance is created.
					if (defaultVal != null)
						mInstance = defaultVal;
					else
						mInstance = new T();
				}

				return mInstance;
			}
		}
	}

	public class MonoSingletonBase<T> : UnityEngine.MonoBehaviour where T : UnityEngine.MonoBehaviour
	{
		protected static T mInstance;
		/// <summary>
		/// Static fields of a generic class are separate for each T, so each component type can log
		/// up to 100 missing-instance reports. After that, failures return null without logging.
		/// </summary>
		private static int mReportCount = 0;

		public static T Instance
		{
			get
			{
				if (mInstance == null)
				{
					mInstance = (T)UnityEngine.Object.FindObjectOfType(typeof(T));
					if (mInstance == null && mReportCount < 100)
					{
						mReportCount++;

						var tname = typeof(T).ToString();
						var info = UnityEngine.StackTraceUtility.ExtractStackTrace();

						DebugHelper.LogErrorFormat("{0}: {1}", string.Format("找不到 {0} 實體", tname), info);
						FabricReport.RecordCustomException("找不到實體", tname, string.Empty);
						FabricReport.SetKeyValue("stackTrace", info);
					}
				}

				return mInstance;
			}
		}

		/// <summary>
		/// Reads the cached field only, so it never triggers a scene search or an error report.
		/// </summary>
		public static bool IsExists
		{
			get { return mInstance != null; }
		}
	}
}
