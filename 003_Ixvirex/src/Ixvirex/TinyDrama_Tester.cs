/*
 * A test helper for TinyDrama. It holds line lists, a key prefix and a file name that can be
 * edited in the inspector. Test forwards a script, a scene key and a content-mapping JSON to the
 * player's test coroutine. DeserData turns a JSON array of [who, point, pic, content] rows into
 * Lines objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixvirex
{
    public class TinyDrama_Tester : MonoBehaviour
    {
        [System.Serializable]
        public class Lines
        {
            public string Who;
            public TinyDrama.TalkingPoint Point;
            public string Pic;
            public string Content;
            public Lines()
            {
            }
            /// <summary>
            /// Builds a separate Lines object with the same four field values.
            /// </summary>
            public Lines(Lines _cloneTarget)
            {
                Who = _cloneTarget.Who;
                Point = _cloneTarget.Point;
                Pic = _cloneTarget.Pic;
                Content = _cloneTarget.Content;
            }
        }

        [SerializeField]
        public TinyDrama Player;

        [SerializeField]
        public List<Lines> OP = new List<Lines>();

        [SerializeField]
        public List<Lines> ED = new List<Lines>();

        [SerializeField]
        public string KeyPrefix = string.Empty;

        [SerializeField]
        public string FileName = string.Empty;


        public void Test(string _script, string _scene, string _contentMapping)
        {
            this.StartCoroutine(this.Player.Test_co(_script, _scene, _contentMapping));
        }

        /// <summary>
        /// Returns null when the input is empty or does not parse. Rows that are not arrays are
        /// logged and skipped, so the list can be shorter than the input.
        /// </summary>
        public static IList<Lines> DeserData(string _json)
        {
            if (string.IsNullOrEmpty(_json)) {
                return null;
            }

            ArrayList arr = MiniJSON.ToArrayList(_json);
            if (arr == null) {
                return null;
            }

            List<Lines> list = new List<Lines>();
            for (int i = 0; i < arr.Count; i++) {
                ArrayList linesArr = arr.GetArrayList(i);
                if (linesArr == null) {
                    DebugHelper.LogErrorFormat("null linesArr at {0}", i);
                    continue;
                }
                list.Add(DeserLines(linesArr));
            }

            return list;
        }

        private static Lines DeserLines(ArrayList _arr)
        {
            // The point integer is cast to TalkingPoint: 1 is Left, 2 is Right, 3 is Aside and 0
            // is None.
            return new Lines() {
                Who = _arr.GetString(0),
                Point = (TinyDrama.TalkingPoint)_arr.GetInt(1),
                Pic = _arr.GetString(2),
                Content = _arr.GetString(3)
            };
        }
    }
}
