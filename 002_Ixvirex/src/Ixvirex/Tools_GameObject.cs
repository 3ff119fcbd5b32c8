/*
 * Reads typed values out of XML, either from a child node found by the XPath expression given to
 * SelectSingleNode or, in the nested Attribute class, from a named attribute, and passes the text
 * through the Tools converters. A missing node or attribute gives the same result as empty text:
 * false, int.MinValue, NaN, an empty string or a zero vector. Text that is present follows the
 * usual Tools rules, so an int that fails to parse gives 0 and bad float text throws.
 */
using System;
using UnityEngine;
using System.Xml;
using Random = UnityEngine.Random;

namespace Ixvirex
{
    public static partial class Tools
    {
        #region XML坐標轉換系列
        public class Xml
        {
            public static bool ToBoolean(XmlNode _node, string _selectNodeName)
            {
                // SelectSingleNode takes XPath, so a plain name finds the first child element with
                // that name.
                var single = _node.SelectSingleNode(_selectNodeName);
                if (null == single)
                {
                    return false;
                }
                return Tools.ToBoolean(single.InnerText);
            }
            public static int ToInt32(XmlNode _node, string _selectNodeName)
            {
                var single = _node.SelectSingleNode(_selectNodeName);
                if (null == single)
                {
                    // Passing string.Empty goes through ToInt32(string), which returns
                    // Int32Default without logging.
                    return Tools.ToInt32(string.Empty);
                }
                return Tools.ToInt32(single.InnerText);
            }
            public static float ToSingle(XmlNode _node, string _selectNodeName)
            {
                var single = _node.SelectSingleNode(_selectNodeName);
                if (null == single)
                {
                    return Tools.ToSingle(string.Empty);
                }
                return Tools.ToSingle(single.InnerText);
            }
            public static string ToString(XmlNode _node, string _selectNodeName)
            {
                var single = _node.SelectSingleNode(_selectNodeName);
                if (null == single)
                {
                    return string.Empty;
                }
                return single.InnerText;
            }
            public static Vector2 ToVector2(XmlNode _node, string _selectNodeName)
            {
                var single = _node.SelectSingleNode(_selectNodeName);
                if (null == single)
                {
                    return Vector2.zero;// 失敗返回 設定預設值
                }
                // The node text is handed to MiniJSON.ToArrayList, and the element count then
                // picks the vector as in Tools.ToVector2; text that yields no list gives zero.
                return Tools.ToVector2(single.InnerText);
            }
            public static Vector3 ToVector3(XmlNode _node, string _selectNodeName)
            {
                var single = _node.SelectSingleNode(_selectNodeName);
                if (null == single)
                {
                    return Vector3.zero;// 失敗返回 設定預設值
                }
                return Tools.ToVector3(single.InnerText);
            }
            public class Attribute
            {
                public static bool ToBoolean(XmlNode _node, string _attributeName)
                {
                    // Attributes is null for nodes other than elements, which makes this indexer
                    // throw. A missing attribute gives null here and the false fallback.
                    var single = _node.Attributes[_attributeName];
                    if (null == single)
                    {
                        return false;
                    }
                    // Attribute text follows the same rules as node text, so "1" and "true" both
                    // give true.
                    return Tools.ToBoolean(single.InnerText);
                }
                public static int ToInt32(XmlNode _node, string _attributeName)
                {
                    var single = _node.Attributes[_attributeName];
                    if (null == single)
                    {
                        return Tools.ToInt32(string.Empty);
                    }
                    return Tools.ToInt32(single.InnerText);
                }
                public static float ToSingle(XmlNode _node, string _attributeName)
                {
                    var single = _node.Attributes[_attributeName];
                    if (null == single)
                    {
                        return Tools.ToSingle(string.Empty);
                    }
                    return Tools.ToSingle(single.InnerText);
                }
                public static string ToString(XmlNode _node, string _attributeName)
                {
                    var single = _node.Attributes[_attributeName];
                    if (null == single)
                    {
                        return string.Empty;
                    }
                    return single.InnerText;
                }
            }
        }
        #endregion
    }
}
