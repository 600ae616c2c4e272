/*
 * Program entry point that initializes AppKit and runs the application event loop.
 */
using AppKit;
using Foundation;
using System;
using quameVik.Android;
using quameVik.CoreModule;
using quameVik.CoreFoundation;

namespace lanriTec
{
    static class MainClass
    {
        static void Main(string[] args)
        {
            try
            {
                NSApplication.Init();
                // Blocks until the app ends; an exception escaping it is logged and Main then
                // returns.
                NSApplication.Main(args);
            }
            catch (Exception e)
            {
                Common.LogException(e.ToString(), "MainClass.Main");
            }
        }
    }
}
