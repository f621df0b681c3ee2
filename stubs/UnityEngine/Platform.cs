// Stand-in for Unity's engine platform services: Input (no touches here), Screen, SystemInfo, Caching, Social.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Mouse0 = 323, Mouse1, Mouse2 }

    /// <summary>
    /// No device here: a key is down only in the frame after EngineLoop.PressKey; buttons never. mousePosition is
    /// the pointer in screen pixels, where the start puts it for a typed touch.
    /// </summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
        internal static void NextFrame() { keysDown.Clear(); keysDown.UnionWith(pressed); pressed.Clear(); }
        public static Vector3 mousePosition { get; set; }
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height can be set here and start at 720 by 1280; in Unity they are read-only
        /// and give the real window's size.
        /// </summary>
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
        public static float dpi => 320;
    }

    public enum GraphicsDeviceType { OpenGLCore = 17, Null = 4, Vulkan = 21 }
    /// <summary>
    /// These are fixed values, where Unity reports the real device; only operatingSystem and
    /// processorType come from the running process.
    /// </summary>
    public static class SystemInfo
    {
        public static string deviceModel => "Desktop";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string processorType => Environment.Is64BitProcess ? "x86_64" : "x86";
        public static int processorFrequency => 0;
        public static int graphicsMemorySize => 0;
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVendor => "None";
        public static string graphicsDeviceVersion => "NULL 1.0";
        public static GraphicsDeviceType graphicsDeviceType => GraphicsDeviceType.Null;
    }

    public static class Caching
    {
        public static bool ready => true;
    }

    public static class Social
    {
        static readonly LocalUser user = new LocalUser();
        public static ILocalUser localUser => user;
        class LocalUser : ILocalUser
        {
            public bool authenticated => false;
            /// <summary>
            /// Sign-in always fails here, calling back false at once; Unity hands it to the
            /// platform's social service.
            /// </summary>
            public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile { }
    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}
