/*
 * Reads a text asset through Res.Load and returns its lines, split on '\n', with empty entries
 * dropped.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
    public class ScenarioLoader
    {
        public static List<string> LoadScenarioDatas(string _resourcePath)
        {
            TextAsset _textAssets = Res.Load<TextAsset>(_resourcePath);
            // A trailing '\r' from CRLF text stays on each line, and a line holding only '\r' is
            // kept because its length is 1.
            string[] _textSplit = _textAssets.text.Split(new char[] { '\n' });
            List<string> _scenarioDatas = new List<string>();

            for (int i = 0; i < _textSplit.Length; i++)
            {
                string _item = _textSplit[i];

                if (_item.Length > 0)
                    _scenarioDatas.Add(_item);
            }

            return _scenarioDatas;
        }
    }
}
