/*
 * Reads table rows from an XmlDocument. The path Root/{sheet}/Row selects the row elements, and
 * each one becomes a csRow that reads typed attribute values through the Tools.Xml.Attribute
 * helpers. Rows are added to DataList either at once, by the constructor or Init, or across frames
 * by the Init_co coroutine. Create sets only XDoc, so an Init method must run before DataList
 * holds anything.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Ixvirex
{
    // 方便讀取 XML 檔案的類別
    public class XmlVierwer
    {
        const string c_Root = "Root";

        public interface IRowViewer
        {
            bool HasField(string _key);
            string GetString(string _key);
            int GetInt32(string _key);
            float GetSingle(string _key);
            bool GetBoolean(string _key);
        }

        public class csRow : IRowViewer
        {
            public XmlNode XNode;

            public csRow(XmlNode _xNode)
            {
                XNode = _xNode;
            }

            public string GetString(string _attributeName)
            {
                return Tools.Xml.Attribute.ToString(XNode, _attributeName);
            }

            public bool GetBoolean(string _attributeName)
            {
                return Tools.Xml.Attribute.ToBoolean(XNode, _attributeName);
            }

            public int GetInt32(string _attributeName)
            {
                return Tools.Xml.Attribute.ToInt32(XNode, _attributeName);
            }

            public float GetSingle(string _attributeName)
            {
                return Tools.Xml.Attribute.ToSingle(XNode, _attributeName);
            }

            public bool HasField(string _key)
            {
                // A field counts as present whenever the node has an attribute with exactly that
                // name, even if its value is empty.
                return XNode.Attributes[_key] != null;
            }
        }

        public List<csRow> DataList = new List<csRow>();

        public XmlDocument XDoc;

        string mSelectCmd;

        /// <summary>
        /// This constructor is private so that document-less instances come only from the factory
        /// methods, which set XDoc before any Init call.
        /// </summary>
        private XmlVierwer() { }

        public XmlVierwer(XmlDocument _xDoc)
            : this(_xDoc, string.Empty)
        { }

        public XmlVierwer(XmlDocument _xDoc, string _sheetName)
        {
            XDoc = _xDoc;
            // With an empty sheet name the path becomes Root//Row, which in XPath selects Row
            // elements at any depth under Root, meaning the rows of every sheet.
            mSelectCmd = string.Format("{0}/{1}/Row", c_Root, _sheetName);
            var nodelist = XDoc.SelectNodes(mSelectCmd);
            foreach (XmlNode node in nodelist)
            {
                DataList.Add(new csRow(node));
            }
        }

        public static XmlVierwer CreateAndInit(XmlDocument _xDoc, string _sheetName)
        {
            var ret = new XmlVierwer();
            ret.XDoc = _xDoc;
            ret.Init(_sheetName);
            return ret;
        }

        public static XmlVierwer CreateAndInit_IgnoreSheet(XmlDocument _xDoc)
        {
            return CreateAndInit(_xDoc, string.Empty);
        }

        public static XmlVierwer Create(XmlDocument _xDoc)
        {
            return new XmlVierwer
            {
                XDoc = _xDoc
            };
        }

        public void Init(string _sheetName = "")
        {
            // DataList is appended to and never cleared, so calling Init twice lists each row
            // twice.
            mSelectCmd = string.Format("{0}/{1}/Row", c_Root, _sheetName);
            var nodelist = XDoc.SelectNodes(mSelectCmd);
            foreach (XmlNode node in nodelist)
            {
                DataList.Add(new csRow(node));
            }
        }

        public IEnumerator Init_co(string _sheetName = "")
        {
            mSelectCmd = string.Format("{0}/{1}/Row", c_Root, _sheetName);
            var xlist = XDoc.SelectNodes(mSelectCmd);
            int index = 0;
            foreach (XmlNode node in xlist)
            {
                DataList.Add(new csRow(node));

                // Consider every 100 record parsing coroutine.
                if (++index % 100 == 0)
                {
                    yield return null;
                }
            }
        }
    } //XmlVierwer
}
