/*
 * Keeps one global name-to-sprite map fed by sprite-sheet assets loaded from Resources or from
 * asset bundles. Each load records the sheet under its load name in a table for that source and
 * adds its sprites to the shared map. GetSprite then finds a sprite by name alone, whatever sheet
 * it came from. Unload must be told which source the sheet came from; it removes the sheet's
 * sprites from the map and releases the sheet in the way that matches that source.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpriteSheet : ScriptableObject
{
    [SerializeField]
    Sprite[] m_Sprites;

    /// <summary>
    /// This map is shared by every loaded sheet and keyed only by sprite name, so a sheet loaded
    /// later replaces same-named sprites of an earlier one.
    /// </summary>
    private static readonly Dictionary<string, Sprite> SPRITES = new Dictionary<string, Sprite>();
    private static readonly Dictionary<string, SpriteSheet> RESOURCE_SHEETS = new Dictionary<string, SpriteSheet>();
    private static readonly Dictionary<string, SpriteSheet> BUNDLE_SHEETS = new Dictionary<string, SpriteSheet>();

    private static void RemoveAllSpritesInSheet(SpriteSheet sheet)
    {
        foreach (var spr in sheet.m_Sprites)
        {
            if (spr == null)
                continue;
            SPRITES.Remove(spr.name);
            // Each sprite is also released through Resources.UnloadAsset, for bundle sheets as
            // well as Resources ones.
            Resources.UnloadAsset(spr);
        }
    }

    private static void AddAllSpritesInSheet(SpriteSheet sheet)
    {
        foreach (var spr in sheet.m_Sprites)
        {
            if (spr != null)
            {
                SPRITES[spr.name] = spr;
            }
        }
    }

    public static Sprite GetSprite(string name)
    {
        Sprite spr = null;
        if (SPRITES.TryGetValue(name, out spr))
        {
            return spr;
        }
        // A miss is logged and returns null, so the sheet holding the sprite must be loaded first.
        DebugHelper.LogErrorFormat("Can't find Sprite: {0}", name);
        return null;
    }

    public static IEnumerator LoadFromResourceAsync(string name)
    {
        var req = Resources.LoadAsync<SpriteSheet>(name);
        // Yielding the request suspends the coroutine until loading finishes, so the caller must
        // run this with StartCoroutine.
        yield return req;
        if (req.isDone)
        {
            SpriteSheet sheet = req.asset as SpriteSheet;
            if (sheet != null)
            {
                // The sheet is stored under the requested name, which is the key Unload expects.
                RESOURCE_SHEETS[name] = sheet;
                AddAllSpritesInSheet(sheet);
            }
            else
            {
                DebugHelper.LogErrorFormat("Can not load spritesheet \"{0}\" from resource.", name);
            }
        }
    }

    public static void LoadFromResource(string name)
    {
        SpriteSheet sheet = Resources.Load<SpriteSheet>(name);
        if (sheet != null)
        {
            RESOURCE_SHEETS[name] = sheet;
            AddAllSpritesInSheet(sheet);
        }
        else
        {
            DebugHelper.LogErrorFormat("Can not load spritesheet \"{0}\" from resource.", name);
        }
    }

    public static IEnumerator LoadFromAssetBundleAsync(AssetBundle bundle, string name)
    {
        var req = bundle.LoadAssetAsync<SpriteSheet>(name);
        yield return req;
        if (req.isDone)
        {
            SpriteSheet sheet = req.asset as SpriteSheet;
            if (sheet != null)
            {
                BUNDLE_SHEETS[name] = sheet;
                AddAllSpritesInSheet(sheet);
            }
            else
            {
                DebugHelper.LogErrorFormat("Can not load spritesheet \"{0}\" from assetbundle.", name);
            }
        }
    }

    public static void LoadFromAssetBundle(AssetBundle bundle, string name)
    {
        SpriteSheet sheet = bundle.LoadAsset<SpriteSheet>(name);
        if (sheet != null)
        {
            BUNDLE_SHEETS[name] = sheet;
            AddAllSpritesInSheet(sheet);
        }
        else
        {
            DebugHelper.LogErrorFormat("Can not load spritesheet \"{0}\" from assetbundle.", name);
        }
    }

    public static void Unload(string name, bool isLoadFromResource)
    {
        SpriteSheet sheet;
        // With the wrong source flag, the lookup finds nothing in that table and the call does
        // nothing.
        if (isLoadFromResource)
        {
            if (RESOURCE_SHEETS.TryGetValue(name, out sheet))
            {
                RESOURCE_SHEETS.Remove(name);
                RemoveAllSpritesInSheet(sheet);
                Resources.UnloadAsset(sheet);
            }
        }
        else
        {
            if (BUNDLE_SHEETS.TryGetValue(name, out sheet))
            {
                BUNDLE_SHEETS.Remove(name);
                RemoveAllSpritesInSheet(sheet);
                // Bundle sheets are destroyed immediately with asset destruction allowed, whereas
                // Resources sheets are unloaded instead.
                UnityEngine.Object.DestroyImmediate(sheet, true);
            }
        }
    }
}
