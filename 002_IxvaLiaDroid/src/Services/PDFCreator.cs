/*
 * Provides a static entry point, GetDeclensionsSheet, that takes no arguments and returns nothing.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Pdf;
using Android.Util;
using AndroidX.Core.Content;
using Java.IO;
using IxvaLia.Core;

namespace IxvaLia.Droid.Services
{
    public static class PDFCreator
    {
        public static void GetDeclensionsSheet()
        {
        }
    }
}
