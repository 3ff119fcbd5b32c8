/*
 * Manifest entries pair a file name with a 128-bit hash held as four uint words, a CRC and a
 * timestamp, and ManifestScriptable stores them as a Unity asset list.
 */
using System;
using UnityEngine;

[Serializable]
public class ManifestElement
{
    public string FileName = string.Empty;
    /// <summary>
    /// ToString calls ToHash128, which throws unless the array has exactly four words.
    /// </summary>
    public uint[] Hash = new uint[4];
    public uint Crc = 0;
    public long LastUpdateTime = 0;

    public ManifestElement() { }

    public Hash128 GetHash128()
    {
        return new Hash128(Hash[0], Hash[1], Hash[2], Hash[3]);
    }

    public override string ToString()
    {
        return string.Format("filename[{0}] hash[{1}] crc[{2}] time[{3}]",
            FileName, Hash.ToHash128(), Crc, LastUpdateTime);
    }
}

public sealed class ManifestScriptable : ScriptableBase<ManifestElement>
{
    public long LastUpdateTime = 0;
}
