/*
 * Fixes the operating system as OSX and derives the platform flags from it, so only OSX and
 * Desktop are true and IsEditor is false.
 */
using UnityEngine;

namespace Galvetix.Welnotra.App
{
    public static class Platform
    {
        public static readonly OS OS = OS.OSX;

        public static readonly bool Windows = OS == OS.Windows;
        public static readonly bool OSX = OS == OS.OSX;
        public static readonly bool Linux = OS == OS.Linux;

        public static readonly bool iOS = OS == OS.iOS;
        public static readonly bool Android = OS == OS.Android;

        /// <summary>
        /// Desktop covers Windows and OSX but not Linux.
        /// </summary>
        public static readonly bool Desktop = Windows || OSX;
        public static readonly bool Mobile = iOS || Android;

        public static readonly bool IsEditor = false;
    }
}
