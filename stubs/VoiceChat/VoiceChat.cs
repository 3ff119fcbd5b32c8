// Stand-in for the VoiceChat plugin (namespace VoiceChat). Plain: there is no microphone or audio
// output, so recording does not start and received packets are not played.
using System;
using UnityEngine;

namespace VoiceChat
{
    public enum VoiceChatCompression : byte { Raw, RawZ, Speex, Alaw, AlawZ }

    public struct VoiceChatPacket
    {
        public VoiceChatCompression Compression;
        public int Length;
        public byte[] Data;
    }

    public class VoiceChatRecorder : MonoBehaviour
    {
        public static VoiceChatRecorder Instance { get; private set; }

        public event Action<VoiceChatPacket> NewSample;

        void Awake()
        {
            Instance = this;
        }

        // No microphone: recording does not start, so no sample is ever raised.
        public bool StartRecording()
        {
            return false;
        }

        public void StopRecording() { }
    }

    public class VoiceChatPlayer : MonoBehaviour
    {
        public void OnNewSample(VoiceChatPacket packet) { }
    }
}
