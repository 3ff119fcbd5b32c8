/*
 * Component that finds sprites from a serialized list by sprite name. It builds the name map once,
 * on Start or on the first GetSprite call, whichever comes first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
    public class MiniSpriteSheet : MonoBehaviour
    {
        [SerializeField]
        List<Sprite> m_Sprites = new List<Sprite>();
        Dictionary<string, Sprite> mDict = new Dictionary<string, Sprite>();

        bool mInited = false;

        void Start()
        {
            Refresh();
        }

        void Refresh()
        {
            if (mInited)
                return;

            if (m_Sprites != null && m_Sprites.Count > 0)
            {
                for (int i = 0; i < m_Sprites.Count; ++i)
                {
                    var spr = m_Sprites[i];
                    // Indexer assignment lets a later sprite with the same name replace an earlier
                    // one.
                    mDict[spr.name] = spr;
                }
            }

            mInited = true;
        }

        public Sprite GetSprite(string _key)
        {
            Refresh();

            Sprite res;
            // An unknown key leaves res null, so GetSprite returns null rather than throwing.
            mDict.TryGetValue(_key, out res);
            return res;
        }
    }
}
