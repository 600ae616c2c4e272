/*
 * On launch, the application menu is retitled with localized strings, two of its items are wired
 * to handlers, get-URL Apple Events are registered, and the main window controller is created and
 * shown. One handler offers to zip the last seven days of exception logs onto the Desktop using a
 * BackgroundWorker; the other starts an update check. Incoming URLs go to ChatWebPage.Navigating.
 * Quitting is refused while AppleWeixin.HaveExited is set; otherwise temp files are cleared and
 * run time recorded first.
 */
using System;
using Foundation;
using AppKit;
using quameVik.CoreModule;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using quameVik.Android;
using quameVik.CoreFoundation;

namespace lanriTec
{
	[Register("AppDelegate")]
    public class AppDelegate : NSApplicationDelegate
	{
        MainWindowController mainWindowController;

        /// <summary>
        /// Null when the shared application's delegate is not an AppDelegate.
        /// </summary>
        public static AppDelegate Instance {
            get{ return NSApplication.SharedApplication.Delegate as AppDelegate;}
        }

        /// <summary>
        /// Null until DidFinishLaunching has created the controller.
        /// </summary>
        public MainWindowController MWController { get { return mainWindowController; } }

        [Outlet]
        NSMenu mainMenu { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (mainMenu != null)
            {
                mainMenu.Dispose();
                mainMenu = null;
            }
        }

        public void ExitApp()
        {
            NSApplication.SharedApplication.Terminate(this);
        }
       
        private void InitMenu()
        {
            LanguageInterface language = LanguageInterface.Instance();

            try
            {
                // Fixed indexes up to 10 assume the first top-level menu's submenu has at least
                // eleven items; a shorter menu throws here and is only logged.
                NSMenuItem[] subMenu = mainMenu.ItemAt(0).Submenu.ItemArray();

                string appname = Common.GetApplicationName();
                appname = string.Empty;
                subMenu[0].Title = string.Format("{0} {1}", language.GetStringTrim("Main.Menu.About"), appname);
                subMenu[1].Title = language.GetStringTrim("WeChat.Menu.CheckUpdate");
                subMenu[3].Title = language.GetStringTrim("Main.Menu.CreateError");
                subMenu[4].Title = language.GetStringTrim("Wechat.Message.Preference.Setting");

                subMenu[6].Title = string.Format("{0} {1}", language.GetStringTrim("WeChat.Menu.HideSelf"), appname);
                subMenu[7].Title = language.GetStringTrim("WeChat.Menu.HideOther");
                subMenu[8].Title = language.GetStringTrim("WeChat.Menu.ShowAll");
                subMenu[10].Title = string.Format("{0} {1}", language.GetStringTrim("WeChat.Menu.Exit"), appname);

                // Removes the third top-level menu after retitling; because it sits inside the
                // try, an earlier failure leaves that menu in place.
                mainMenu.RemoveItemAt(2);
            }
            catch (Exception e)
            {
                Common.LogException(e.ToString(), "AppDelegate.InitMenu");
            }

            // Called outside the try, so actions are wired even when retitling failed.
            InitMenuAction();
        }

        void InitMenuAction()
        {
            NSMenuItem[] subMenu = mainMenu.ItemAt(0).Submenu.ItemArray();

            // The selector strings must match the Export names on the handlers below, or the items
            // get no working action; only items tagged 0 react.
            subMenu[1].Action = new ObjCRuntime.Selector("UpdateMenuClick:");
            subMenu[3].Action = new ObjCRuntime.Selector("LogingMenuClick:");
        }

        [Export("UpdateMenuClick:")]
        void UpdateMenuClick(NSMenuItem sender)
        {
            if (sender.Tag == 0)
            {
                UpdateHelper.CheckSoftUpdate(true, null, null);
            }
        }

        [Export("LogingMenuClick:")]
        void LogingMenuClick(NSMenuItem sender)
        {
            // Nothing happens when there is no exception folder to collect from.
            if (!Directory.Exists(Folder.ExceptionFolder)) return;
            if (sender.Tag == 0)
            {
                System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.Cancel;
                // InvokeOnMainThread waits for the dialog to close, so result holds the user's
                // choice when it is tested below.
                InvokeOnMainThread(() =>
                {
                    LanguageInterface language = LanguageInterface.Instance();
                    result = tbMessageBox.Show(language.GetStringTrim("Main.Message.CreateError"), language.GetStringTrim("Common.Info"),
                                               System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information);
                });
                if (result == System.Windows.Forms.DialogResult.Cancel) return;
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += (object s, DoWorkEventArgs e) =>
                {
                    // The whole ErrorException temp folder is deleted first, so files from earlier
                    // collections never end up in this zip; a failed delete is only printed.
                    string tempFolder = Path.Combine(Folder.TempFolder, "ErrorException");
                    // A GUID in "N" format, 32 hex digits with no hyphens, gives each run its own
                    // subfolder.
                    string excepFolder = Path.Combine(tempFolder, Guid.NewGuid().ToString("N"));

                    try
                    {
                        if (Directory.Exists(tempFolder)) Directory.Delete(tempFolder, true);
                    }
                    catch(Exception er)
                    {
                        Console.Write(er);
                    }

                    Folder.CheckFolder(excepFolder);

                    List<string> listTxtFiles = new List<string>();
                    Object toLock = new Object();
                    lock (toLock)
                    {
                        // i runs from -6 to 0, giving seven expected names: today's and the six
                        // days before, each Exception plus the yyyyMMdd date plus .txt.
                        for (int i = -6; i < 1; i++)
                        {
                            string f = Path.Combine(Folder.ExceptionFolder, string.Format("Exception{0}.txt", DateTime.Now.AddDays(i).ToString("yyyyMMdd")));
                            listTxtFiles.Add(f);
                        }

                        // Subfolders are searched too, but a path is copied only when it exactly
                        // equals one of the seven names above, all of which sit directly in the
                        // exception folder. The list is only read here, so the parallel Contains
                        // calls do not conflict.
                        System.Threading.Tasks.Parallel.ForEach(Directory.GetFiles(Folder.ExceptionFolder, "*.txt", SearchOption.AllDirectories), f =>
                        {
                            if (listTxtFiles.Contains(f))
                            {
                                try
                                {
                                    // A failed copy is printed and skipped, so a missing or locked
                                    // log does not stop the others.
                                    File.Copy(f, Path.Combine(excepFolder, Path.GetFileName(f)));
                                }
                                catch (Exception ee)
                                {
                                    Console.Write(ee);
                                }
                            }
                        });
                    }
                    e.Result = excepFolder;
                };

                bw.RunWorkerCompleted += (object s, RunWorkerCompletedEventArgs e) =>
                {
                    string excepFolder = e.Result.ToString();
                    // The zip is made whenever the folder exists, even if no log matched.
                    if (Directory.Exists(excepFolder))
                    {
                        string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                        // The name carries the time to the second, so exports made in different
                        // seconds get separate files.
                        string zipFile = Path.Combine(path, string.Format("log{0}.zip", DateTime.Now.ToString("yyyyMMddHHmmss")));
                        Utility.PackFiles(zipFile, excepFolder);
                        Common.OpenExplorer(path);
                    }
                };
                bw.RunWorkerAsync();
            }
        }

		/// <summary>
		/// The controller's parameterless constructor names the MainWindow nib; reading Window
		/// loads it, which runs InitWindow and then StartListen before the window is brought to the
		/// front.
		/// </summary>
		public override void DidFinishLaunching (NSNotification notification)
		{
            InitMenu();

            NSAppleEventManager appleEventManager = NSAppleEventManager.SharedAppleEventManager;
            // Routes Internet-class get-URL Apple Events, as sent when a URL for this app is
            // opened, to HandleGetURLEvent.
            appleEventManager.SetEventHandler (this, new ObjCRuntime.Selector ("handleGetURLEvent:withReplyEvent:"), AEEventClass.Internet, AEEventID.GetUrl);
            mainWindowController = new MainWindowController ();
			mainWindowController.Window.MakeKeyAndOrderFront (this);
            mainWindowController.Window.PreferredBackingLocation = NSWindowBackingLocation.MainMemory;
		}

        [Export("handleGetURLEvent:withReplyEvent:")]
        private void HandleGetURLEvent(NSAppleEventDescriptor descriptor, NSAppleEventDescriptor replyEvent)
        {
            try
            {
                // The URL text is in the direct-object parameter; a missing parameter throws, and
                // any exception is only printed.
                var uri = descriptor.ParamDescriptorForKeyword(AEKeyword.DirectObject).StringValue;
                Console.WriteLine("HandleGetURLEvent={0}", uri);
                ChatWebPage.Navigating(uri, null);
            }
            catch(Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Closing the last window quits the app, which then goes through
        /// ApplicationShouldTerminate.
        /// </summary>
        public override bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender)
        {
            return true;
        }

        public override NSApplicationTerminateReply ApplicationShouldTerminate (NSApplication sender)
        {
            // While AppleWeixin.HaveExited is true every quit request is refused and no cleanup
            // runs.
            if(AppleWeixin.HaveExited)
            {
                return NSApplicationTerminateReply.Cancel;
            }

            AppleWeixin.ClearTemp();

            WeixinHelper.UpdateSoftRunTime();

            return NSApplicationTerminateReply.Now;
        }
	}
}
