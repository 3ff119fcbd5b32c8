using System;
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// Applies the graphics and control settings kept by PlayerPrefsManager: resolution scale,
    /// frame rate, texture quality and look sensitivity, with presets per performance level.
    /// </summary>
    public static class SystemSettings
    {
        /// <summary>The settings page's toggle order.</summary>
        public enum PerformanceType
        {
            Low,
            Medium,
            High,
            Custom
        }

        public static event Action<float> Event_ResolutionChanged = delegate { };

        private static int mNativeWidth;
        private static int mNativeHeight;

        /// <summary>Current resolution scale (1 = the screen's own resolution).</summary>
        public static float ScaleFactor { get; private set; } = 1f;

        public static float MouseSensitivity { get; private set; } = 1f;

        public static void Initialize()
        {
            // the launcher comes back (a new login, a lost connection): the screen's own size is the one it first had
            if (mNativeWidth == 0)
            {
                mNativeWidth = Screen.width;
                mNativeHeight = Screen.height;
            }
            Application.targetFrameRate = PlayerPrefsManager.FPS;
            RefreshResolution();
            ChangeTextureQuality();
            ChangeMouseSensitivity();
        }

        public static void RefreshResolution()
        {
            float rate = Mathf.Clamp(PlayerPrefsManager.ResolutionScaleRate, 0.1f, 1f);
            if (mNativeWidth > 0 && mNativeHeight > 0)
            {
                Screen.SetResolution(Mathf.RoundToInt(mNativeWidth * rate), Mathf.RoundToInt(mNativeHeight * rate), true);
            }
            ScaleFactor = rate;
            Event_ResolutionChanged(ScaleFactor);
        }

        /// <summary>Quality 2 is full-size textures, 1 half, 0 quarter.</summary>
        public static void ChangeTextureQuality()
        {
            QualitySettings.masterTextureLimit = 2 - Mathf.Clamp(PlayerPrefsManager.TexturesQuality, 0, 2);
        }

        /// <summary>The setting is a percentage: 100 turns the view at the base speed.</summary>
        public static void ChangeMouseSensitivity()
        {
            MouseSensitivity = PlayerPrefsManager.NormalSensitivity * 0.01f;
        }

        public static float GetResolution(PerformanceType _type)
        {
            switch (_type)
            {
                case PerformanceType.Low: return 0.6f;
                case PerformanceType.Medium: return 0.8f;
                default: return 1f;
            }
        }

        public static int GetFPS(PerformanceType _type)
        {
            return _type == PerformanceType.High ? 60 : 30;
        }

        public static int GetTexturesFilter(PerformanceType _type)
        {
            switch (_type)
            {
                case PerformanceType.Low: return 0;
                case PerformanceType.Medium: return 1;
                default: return 2;
            }
        }

        /// <summary>The preset the saved values match, or Custom.</summary>
        public static PerformanceType GetPerformanceType()
        {
            for (PerformanceType t = PerformanceType.Low; t < PerformanceType.Custom; t++)
            {
                if (Mathf.Approximately(GetResolution(t), PlayerPrefsManager.ResolutionScaleRate)
                    && GetFPS(t) == PlayerPrefsManager.FPS
                    && GetTexturesFilter(t) == PlayerPrefsManager.TexturesQuality)
                {
                    return t;
                }
            }
            return PerformanceType.Custom;
        }

        /// <summary>By device memory: under 2 GB Low, under 3 GB Medium, else High.</summary>
        public static PerformanceType GetRecommandPerformanceType()
        {
            int memory = SystemInfo.systemMemorySize;
            if (memory < 2048) return PerformanceType.Low;
            if (memory < 3072) return PerformanceType.Medium;
            return PerformanceType.High;
        }

        public static int GetRecommandFPS() { return GetFPS(GetRecommandPerformanceType()); }

        public static float GetRecommandResolutionScaleRate() { return GetResolution(GetRecommandPerformanceType()); }

        public static int GetRecommandTextureQuality() { return GetTexturesFilter(GetRecommandPerformanceType()); }

        /// <summary>The LanguageType index of a language name, or 0 when unknown.</summary>
        public static int GetLanguageByName(string _name)
        {
            LanguageType type;
            return Enum.TryParse(_name, out type) ? (int)type : 0;
        }
    }
}
