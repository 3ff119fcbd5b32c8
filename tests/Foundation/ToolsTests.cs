/*
 * Checks on foundation helpers with no game running: manifest hashes, the traffic monitor's packet
 * queue, table-text conversions, MurmurHash3 and version comparison. Only TrafficMonitorTests
 * touches shared static state. It joins the NetworkManager collection so xUnit never runs it
 * alongside the login tests.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ixvirex;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests.Foundation
{
    public class ManifestTests
    {
        [Fact]
        public void AManifestEntryBuildsItsHashFromFourWordsAndRefusesAnotherLength()
        {
            // The four uints become the four Hash128 words in order, and the array extension gives
            // the same value.
            var entry = new ManifestElement { FileName = "data/item", Hash = new uint[] { 1, 2, 3, 4 }, Crc = 9 };
            Assert.Equal(new Hash128(1, 2, 3, 4), entry.GetHash128());
            Assert.Equal(entry.GetHash128(), entry.Hash.ToHash128());
            Assert.Contains("filename[data/item]", entry.ToString());
            // A hash array whose length is not four is refused with ArrayTypeMismatchException.
            Assert.Throws<ArrayTypeMismatchException>(() => new uint[] { 1, 2, 3 }.ToHash128());
        }
    }

    [Collection("NetworkManager")]
    public class TrafficMonitorTests
    {
        [Fact]
        public void KeepsTheLastTwentyPacketsAndCopiesSegments()
        {
            TrafficMonitor.Init(true);
            var source = new byte[] { 1, 2, 3 };
            for (int i = 0; i < 25; i++)
                TrafficMonitor.EnTrafficQueue(new ArraySegment<byte>(source, 0, 2));
            // Overwriting the source after queueing shows each packet was copied, since all twenty
            // still read 1, 2.
            source[0] = 99;
            // The queue is private, so it is reached through the static Monitor instance and its
            // mBinaryTraffic field.
            var monitor = typeof(TrafficMonitor).GetField("Monitor", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            var queue = (Queue<byte[]>)typeof(TrafficMonitor).GetField("mBinaryTraffic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(monitor);
            Assert.Equal(20, queue.Count);
            Assert.All(queue, p => Assert.Equal(new byte[] { 1, 2 }, p));

            TrafficMonitor.Init(false);
            Assert.False(TrafficMonitor.IsWorking);
        }
    }

    public class ToolsTests
    {
        [Fact]
        public void ValueConversionsReadTableText()
        {
            Assert.True(Tools.ToBoolean("是"));
            Assert.True(Tools.ToBoolean("1"));
            Assert.False(Tools.ToBoolean("否"));
            Assert.True(Tools.ToBoolean((object)"true"));
            Assert.False(Tools.ToBoolean((object)null));
            Assert.Equal(42, Tools.ToInt32("42"));
            // Empty text gives Int32Default, and a boxed long converts to int.
            Assert.Equal(Tools.Int32Default, Tools.ToInt32(""));
            Assert.Equal(7, Tools.ToInt32((object)7L));
            Assert.Equal(5000000000L, Tools.ToInt64("5000000000"));
        }

        [Fact]
        public void MurmurHashMatchesTheReferenceValues()
        {
            var fox = Encoding.ASCII.GetBytes("The quick brown fox jumps over the lazy dog");
            // Seed 0 is hashed over the whole buffer, and the results must equal these fixed
            // constants.
            Assert.Equal(0x2e4ff723u, Utility.MurMurHash3_32(fox, fox.Length, 0));
            var hello = Encoding.ASCII.GetBytes("hello");
            Assert.Equal(0x248bfa47u, Utility.MurMurHash3_32(hello, hello.Length, 0));
        }

        [Fact]
        public void VersionCompareCountsMissingPartsAsZero()
        {
            // True when the first version is at least the second, comparing part by part as
            // numbers. 10 beats 9, a missing part counts as 0 so "1.2" equals "1.2.0", and null
            // gives false.
            Assert.True(Utility.CompareVersion("1.2", "1.2.0"));
            Assert.True(Utility.CompareVersion("1.10.0", "1.9.9"));
            Assert.False(Utility.CompareVersion("1.2.3", "1.3"));
            Assert.False(Utility.CompareVersion(null, "1.0"));
        }
    }
}
