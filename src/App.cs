/*
 * Registers a Revit add-in that builds a ribbon tab of command buttons and opens a WPF MainWindow,
 * either on a given URL or on a value read from an element the user picks. OnStartup creates every
 * panel through the RibbonPanel helper and ties each button to a command class by its full type
 * name. It also subscribes to view activation, which keeps this.document pointed at the active
 * view's document. PickObject and PickInstance look up the picked element in that document, so
 * they need a view to have been activated first. All the window-opening methods share startUrl and
 * _mainWindow. The document and view handlers close whatever window _mainWindow refers to at that
 * moment.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Events;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Autodesk.Revit.DB.Events;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using System.IO;
using System.Linq;
using System.Resources;


namespace REVIT_WPF
{
    class App : IExternalApplication
    {
        /// <summary>
        /// Set in OnStartup so command classes can reach this instance; it stays null until Revit
        /// has started the add-in.
        /// </summary>
        public static App ThisApp;
        /// <summary>
        /// Each Show method replaces this reference with its new window, and ViewActivating and
        /// DocumentClosing close only the window referenced here.
        /// </summary>
        MainWindow _mainWindow = null;
        /// <summary>
        /// Set by RegisterDocument on every view activation and cleared when the last open document
        /// closes; element lookups after a pick read from it.
        /// </summary>
        Document document;
        /// <summary>
        /// Overwritten by ShowForm, PickObject, GetParaValue and both fixed-URL methods, so it
        /// holds whatever the last of them stored.
        /// </summary>
        string startUrl;
        /// <summary>
        /// Created in OnStartup; the catch blocks in PickObject and PickInstance read alert texts
        /// from it, so they depend on startup having run.
        /// </summary>
        ResourceManager res_mng;


        #region App
        /// <summary>
        /// Builds every panel on the "dalvovio" tab and subscribes to application events. The panel
        /// helper creates the tab on its first call and reuses it after that.
        /// </summary>
        public Result OnStartup(UIControlledApplication a)
        {
            _mainWindow = null;
            ThisApp = this;

            // Localized strings are looked up by key; ResourceManager.GetString returns null for a
            // key that the resources do not contain.
            res_mng = new ResourceManager(typeof(Properties.Resources));

            // The first panel is called "dalvovio", the same name as the tab. That first call is
            // the one that actually creates the tab.
            RibbonPanel myPanel = RibbonPanel(a, "dalvovio");

            // The add-in's own DLL path is passed to every PushButtonData, and the class-name
            // string next to it picks which command type Revit runs.
            String applicationPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string assemblyFolder = System.IO.Path.GetDirectoryName(applicationPath);

            // help.html is expected next to the DLL, and this single object is attached to every
            // button so F1 opens the same page.
            ContextualHelp contextHelp = new ContextualHelp(ContextualHelpType.Url, assemblyFolder + "/help.html");

            //Add Button
            String strBtn1Name = res_mng.GetString("dalvovioTool");
            // The internal name is the fixed "dalvovio", and the \r\n splits the visible label
            // across two lines.
            PushButton pushBtn = myPanel.AddItem(new PushButtonData("dalvovio","dalvovio\r\nLibrary",
                applicationPath, "REVIT_WPF.EntryCommand")) as PushButton;
            // AddItem returns a RibbonItem and the "as" cast gives null if it is not a PushButton,
            // so icon and tooltip setup is skipped in that case.
            if (pushBtn != null)
            {
                pushBtn.ToolTip = strBtn1Name;
                BitmapImage large_icon = new BitmapImage(
                    new Uri("pack://application:,,,/REVIT_WPF;component/Resources/blueblibrary32.png"));
                pushBtn.LargeImage = large_icon;
                pushBtn.SetContextualHelp(contextHelp);
                
            }

            //Properties
            String strBtn3Name = res_mng.GetString("properties");
            String strBtn3Tip = res_mng.GetString("propTool");
            PushButton pushBtnPick = myPanel.AddItem(new PushButtonData(strBtn3Name, strBtn3Name,
                applicationPath, "REVIT_WPF.PickerCommand")) as PushButton;
            if (pushBtnPick != null)
            {
                pushBtnPick.ToolTip = strBtn3Tip;
                BitmapImage img3LargeImg = new BitmapImage(
                    new Uri("pack://application:,,,/REVIT_WPF;component/Resources/BlueProperties32.png"));
                pushBtnPick.LargeImage = img3LargeImg;
                pushBtnPick.SetContextualHelp(contextHelp);
            }

            //Find Similar Object
            String strBtnName = res_mng.GetString("findSim");
            String strBtnTip = res_mng.GetString("findSimLog");
            // The visible text comes from the findSimLog key while the internal name comes from
            // findSim; the tooltip is taken from a third key, potTool.
            PushButton pushBtn1 = myPanel.AddItem(new PushButtonData(strBtnName, strBtnTip,
                applicationPath, "REVIT_WPF.EntryCommandPotProd")) as PushButton;
            if (pushBtn1 != null)
            {
                String strBtn1Tip = res_mng.GetString("potTool");
                pushBtn1.ToolTip = strBtn1Tip;
                BitmapImage img1LargeImg = new BitmapImage(
                    new Uri("pack://application:,,,/REVIT_WPF;component/Resources/bluefindsimilar32.png"));
                pushBtn1.LargeImage = img1LargeImg;
                pushBtn1.SetContextualHelp(contextHelp);
            }

            //Replace Object
            String OneObj = res_mng.GetString("oneObj");
            String AllObj = res_mng.GetString("allObj");

            // These two data objects become the items of the Replace pulldown below: one runs the
            // single-object command and the other the replace-all command.
            PushButtonData B1Data = new PushButtonData(OneObj, OneObj, applicationPath, "REVIT_WPF.EntryCommandReplace");
            B1Data.LargeImage = new BitmapImage(new Uri("pack://application:,,,/REVIT_WPF;component/Resources/Replace1.png"));
            PushButtonData B2Data = new PushButtonData(AllObj, AllObj, applicationPath, "REVIT_WPF.EntryCommandReplaceAll");
            B2Data.LargeImage = new BitmapImage(new Uri("pack://application:,,,/REVIT_WPF;component/Resources/ReplaceMany.png"));

            String rplName = res_mng.GetString("rplObj");
            PulldownButtonData rpldata = new PulldownButtonData(rplName, rplName);
            rpldata.LargeImage = new BitmapImage(
                    new Uri("pack://application:,,,/REVIT_WPF;component/Resources/replace32.png"));

            // The pulldown shows rplName and its 32px icon, and the two push buttons are appended
            // to it in order, so "one object" is listed first.
            PulldownButton pullDownbtn = myPanel.AddItem(rpldata) as PulldownButton;
            B1Data.SetContextualHelp(contextHelp);
            B2Data.SetContextualHelp(contextHelp);
            pullDownbtn.AddPushButton(B1Data);
            pullDownbtn.AddPushButton(B2Data);


            //About Us
            String strBtn6Name = res_mng.GetString("aboutUs");
            PushButtonData btnData6 = new PushButtonData(strBtn6Name, strBtn6Name,
                applicationPath, "REVIT_WPF.EntryCommandInfo");
            // The three stacked items get only a small Image, because a stack of three shows small
            // icons.
            Uri uriImage1 = new Uri("pack://application:,,,/REVIT_WPF;component/Resources/blueaboutus16.png");
            BitmapImage largeImage1 = new BitmapImage(uriImage1);
            btnData6.Image = largeImage1;
            btnData6.SetContextualHelp(contextHelp);

            //Help
            String strBtn5Name = res_mng.GetString("help");
            PushButtonData btnData5 = new PushButtonData(strBtn5Name, strBtn5Name,
                applicationPath, "REVIT_WPF.EntryCommandHelp");
            Uri uriImage2 = new Uri("pack://application:,,,/REVIT_WPF;component/Resources/newhelp16.png");
            BitmapImage largeImage2 = new BitmapImage(uriImage2);
            btnData5.Image = largeImage2;
            btnData5.SetContextualHelp(contextHelp);

            //Contact
            String strBtn7Name = res_mng.GetString("ctc");
            PushButtonData btnData7 = new PushButtonData(strBtn7Name, strBtn7Name,
                 applicationPath, "REVIT_WPF.EntryCommandContact");
            Uri uriImage3 = new Uri("pack://application:,,,/REVIT_WPF;component/Resources/bluecontact16.png");
            BitmapImage largeImage3 = new BitmapImage(uriImage3);
            btnData7.Image = largeImage3;
            btnData7.SetContextualHelp(contextHelp);

            //Create a Stack
            myPanel.AddStackedItems(btnData5, btnData7, btnData6);


            //Favourites Panel
            String ribPanel2 = res_mng.GetString("fav");
            // The same helper either finds or creates the tab, then adds a second panel named from
            // the "fav" resource.
            RibbonPanel myPanel2 = RibbonPanel(a, ribPanel2);

            //Add Button
            String strBtnName3 = res_mng.GetString("fav");
            String strBtnTip3 = res_mng.GetString("favTool");
            String strBtnTip3_2 = res_mng.GetString("opn");
            // The internal name comes from "fav" and the visible text from "opn"; the tooltip text
            // from "favTool" is set below.
            PushButton pushBtn3 = myPanel2.AddItem(new PushButtonData(strBtnName3, strBtnTip3_2,
                applicationPath, "REVIT_WPF.EntryCommandFav")) as PushButton;
            if (pushBtn3 != null)
            {
                pushBtn3.ToolTip = strBtnTip3;
                BitmapImage img2LargeImg = new BitmapImage(
                    new Uri("pack://application:,,,/REVIT_WPF;component/Resources/bluefavorite32.png"));
                pushBtn3.LargeImage = img2LargeImg;
                // The 32px icon is reused as the image shown inside the expanded tooltip.
                pushBtn3.ToolTipImage = img2LargeImg;
                pushBtn3.SetContextualHelp(contextHelp);
            }

            //General Panel
            String ribPanel = res_mng.GetString("gen");
            RibbonPanel genpanel = RibbonPanel(a, ribPanel);

            //Add Button
            String strBtnName2 = res_mng.GetString("gen");
            String strBtnTip2 = res_mng.GetString("genTool");
            String strBtnTip2_2 = res_mng.GetString("bColl");
            PushButton pushBtn2 = genpanel.AddItem(new PushButtonData(strBtnName2, strBtnTip2_2,
                applicationPath, "REVIT_WPF.EntryCommandShowGen")) as PushButton;
            if (pushBtn2 != null)
            {
                pushBtn2.ToolTip = strBtnTip2;
                BitmapImage imgLargeImg = new BitmapImage(
                    new Uri("pack://application:,,,/REVIT_WPF;component/Resources/bluecollection32.png"));
                pushBtn2.LargeImage = imgLargeImg;
                pushBtn2.ToolTipImage = imgLargeImg;
                // ScaledIcon turns the 32px icon into 16x16, e.g. 32x32 becomes 16x16, for when
                // the ribbon shows the button at small size.
                pushBtn2.Image = ScaledIcon(imgLargeImg, 16, 16);
                pushBtn2.SetContextualHelp(contextHelp);
            }

            //Account Panel
            String ribPanel3 = res_mng.GetString("acc");
            RibbonPanel myPanel3 = RibbonPanel(a, ribPanel3);

            //Add Button
            String strBtnName4 = res_mng.GetString("user");
            String strBtnTip4 = res_mng.GetString("userTool");
            PushButton pushBtn4 = myPanel3.AddItem(new PushButtonData(strBtnName4, strBtnName4,
                applicationPath, "REVIT_WPF.EntryCommandUser")) as PushButton;
            if (pushBtn4 != null)
            {
                pushBtn4.ToolTip = strBtnTip4;
                BitmapImage imgLargeImg = new BitmapImage(
                    new Uri("pack://application:,,,/REVIT_WPF;component/Resources/blueuser32.png"));
                pushBtn4.LargeImage = imgLargeImg;
                pushBtn4.ToolTipImage = imgLargeImg;
                pushBtn4.Image = ScaledIcon(imgLargeImg, 16, 16);
                pushBtn4.SetContextualHelp(contextHelp);
            }

            // Of these three events, only ViewActivating does work: it registers documents and
            // closes the window on a document switch.
            a.ApplicationClosing += new EventHandler<Autodesk.Revit.UI.Events.ApplicationClosingEventArgs>(a_ApplicationClosing);
            a.ViewActivating += new EventHandler<Autodesk.Revit.UI.Events.ViewActivatingEventArgs>(a_ViewActivating);
            a.Idling += new EventHandler<Autodesk.Revit.UI.Events.IdlingEventArgs>(a_Idling);

            return Result.Succeeded;

        }
        #endregion

        #region OnShutdown(UIControlledApplication a)
        public Result OnShutdown(UIControlledApplication a)
        {
            return Result.Succeeded;
        }
        #endregion

        /*Display dialog with URL or object parameter*/
        public void ShowForm(UIApplication uiapp, string url, bool apiCall, int dlCase, Element ele, bool all)
        {
            // The URL is stored in the shared field before the window reads it, and the remaining
            // arguments go to MainWindow unchanged.
            this.startUrl = url;
            
            // Each window gets its own pair of new handler objects; none are shared between
            // windows.
            EventHandlerWithStringArg eventhandler = new EventHandlerWithStringArg();
            EventHandlerWithWpfArg eventhandlerWpf = new EventHandlerWithWpfArg();
            _mainWindow = new MainWindow(uiapp, eventhandler, eventhandlerWpf, this.startUrl, apiCall, dlCase, ele, all);
            // Show is non-modal and returns at once, so Revit stays usable while the window is
            // open.
            _mainWindow.Show();
            
        }

        /*Ask user to pick an object and displays it in a dialog*/
        public void PickObject(UIApplication uiapp, String parameter, int funcCase, string action)
        {
            EventHandlerWithStringArg eventhandler = new EventHandlerWithStringArg();
            EventHandlerWithWpfArg eventhandlerWpf = new EventHandlerWithWpfArg();
            bool found = false;

            try
            {
                // The prompt waits until the user clicks an element; pressing Escape throws
                // OperationCanceledException, which the first catch swallows silently.
                Reference r = uiapp.ActiveUIDocument.Selection.PickObject
                    (Autodesk.Revit.UI.Selection.ObjectType.Element, "Select Object");

                // The element is looked up in the last registered document; if no view has been
                // activated yet this.document is null and the resulting exception ends in the
                // generic catch's dialog.
                Element e = this.document.
                    GetElement(r.ElementId);

                /*if family instance*/
                if (e is FamilyInstance)
                {
                    FamilyInstance instance = e as FamilyInstance;
                    ParameterSet paraSet = instance.Symbol.Parameters;

                    foreach (Parameter para in paraSet)
                    {

                        if (para.Definition.Name == parameter)
                        {
                            startUrl = para.AsString();
                            // A parameter that exists but holds no string value returns null here,
                            // so found stays false.
                            if (startUrl != null)
                            {
                                found = true;

                            }
                            break;
                        }
                    }
                }

                // Throwing here sends "not a family instance", "no such parameter" and "empty
                // value" to the same dialog in the catch below, e.g. picking a wall always shows
                // the message.
                if (!found)
                {
                    throw new Exception();
                }

                string versionNumber = uiapp.Application.VersionNumber;
                // The parameter value, the action and Revit's version number (such as "2020") are
                // combined by Util.CreateURL into the address the window opens.
                this.startUrl = Util.CreateURL(action, this.startUrl, versionNumber);

                _mainWindow = new MainWindow(uiapp, eventhandler, eventhandlerWpf, this.startUrl, false, 0, null, false);
                _mainWindow.Show();

            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
            }
            catch (Autodesk.Revit.Exceptions.ForbiddenForDynamicUpdateException)
            {
            }
            catch (Exception)
            {
                String alert = res_mng.GetString("simNotFnd");
                // Only funcCase 1 shows the genNotFnd text; 0, 3 and every other value show
                // simNotFnd, so cases 0 and 3 behave like default.
                switch (funcCase) {
                    case 0:
                        String notfound = res_mng.GetString("simNotFnd");
                        TaskDialog.Show("dalvovio", notfound);
                        break;
                    case 1:
                        String dDatafound = res_mng.GetString("genNotFnd");
                        TaskDialog.Show("dalvovio", dDatafound);
                        break;
                    case 3:
                        TaskDialog.Show("dalvovio", alert);
                        break;
                    default:
                        TaskDialog.Show("dalvovio", alert);
                        break;
                }

                
            }
        }

        public void a_ViewActivating(object sender, Autodesk.Revit.UI.Events.ViewActivatingEventArgs e)
        {
            // Every activation moves the DocumentClosing subscription to the new view's document,
            // even when it is the same document as before.
            RegisterDocument(e.NewActiveView.Document);

            // Switching views inside one document keeps the window open; a different title closes
            // it. When no view was active before, CurrentActiveView is null, the ?. yields null,
            // that differs from any title, and the window closes.
            if (_mainWindow != null && (e.NewActiveView.Document == null ||
              e.CurrentActiveView?.Document.Title != e.NewActiveView.Document.Title))
            {
                // The window may run on its own thread (ShowFormSeparateThread): close it there.
                _mainWindow.Dispatcher.Invoke(_mainWindow.Close);
            }

        }

        /*Catch document closing eventhandler*/
        internal void document_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {

            /*Close welcome screen*/
            if (e.Document.Application.Documents.Size == 1)
            {
                // Documents.Size is 1 only while the last open document is closing; with two
                // documents open nothing is unsubscribed or closed.
                document.DocumentClosing -= new EventHandler<DocumentClosingEventArgs>(document_DocumentClosing);
                // With document cleared, the next RegisterDocument hits null when unsubscribing,
                // and its empty catch absorbs that.
                this.document = null;
                if (_mainWindow != null)
                    _mainWindow.Dispatcher.Invoke(_mainWindow.Close);
            }
        }

        /*Register document for document eventhandlers*/
        void RegisterDocument(Document document)
        {
            // Removing before adding keeps exactly one subscription: registering the same document
            // again first removes the handler, then adds it back once.
            try
            {
                this.document.DocumentClosing -= new EventHandler<DocumentClosingEventArgs>(document_DocumentClosing);
            }
            catch (Exception){}

            // The parameter shadows the field, so "this." is what makes the assignment update the
            // shared field.
            this.document = document;
            this.document.DocumentClosing += new EventHandler<DocumentClosingEventArgs>(document_DocumentClosing);
        }

        #region Thread
        /// <summary>
        /// Holds the window thread so a second call can see whether a window loop is still running.
        /// </summary>
        Thread _uiThread = null;
        public void ShowFormSeparateThread(UIApplication uiapp)
        {
            // The URL is overwritten before the alive check, so a call that returns early still
            // changes startUrl.
            startUrl = "http://library.example/";
            // While the earlier window thread is alive, no second window is created.
            if ((_uiThread != null) && (_uiThread.IsAlive))
                return;

            EventHandlerWithStringArg evStr = new EventHandlerWithStringArg();
            EventHandlerWithWpfArg evWpf = new EventHandlerWithWpfArg();
            _uiThread = new Thread(() =>
            {
                // Setting the synchronization context lets awaited work inside the window resume
                // on this thread's dispatcher.
                SynchronizationContext.SetSynchronizationContext(
                  new DispatcherSynchronizationContext(
                    Dispatcher.CurrentDispatcher));
                _mainWindow = new MainWindow(uiapp, evStr, evWpf, startUrl, true, 0, null, false);
                _mainWindow.Closed += (s, e) =>
                  Dispatcher.CurrentDispatcher.InvokeShutdown();
                _mainWindow.Show();

                // Runs the message loop that keeps the window responsive; it blocks until
                // InvokeShutdown is called.
                Dispatcher.Run();
            });
            // WPF windows require a single-threaded apartment thread.
            _uiThread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the Revit process alive on exit.
            _uiThread.IsBackground = true;
            _uiThread.Start();
        }
        #endregion

        public void ShowCollection(UIApplication uiapp)
        {
            // Same fixed start address as the threaded version, but the window is created and
            // shown on the calling thread with apiCall false.
            startUrl = "http://library.example/";

            EventHandlerWithStringArg evStr = new EventHandlerWithStringArg();
            EventHandlerWithWpfArg evWpf = new EventHandlerWithWpfArg();
            _mainWindow = new MainWindow(uiapp, evStr, evWpf, startUrl, false, 0, null, false);
            _mainWindow.Show();
        }

        #region AppEvents
        void a_Idling(object sender, IdlingEventArgs e)
        {

        }

        void a_ApplicationClosing(object sender, ApplicationClosingEventArgs e)
        {
        }
        #endregion

        #region IconHandling

        /// <summary>
        /// Frees the GDI handle that Bitmap.GetHbitmap creates; BitmapToBitmapSource calls it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        //BitmapImage to Bitmap(Drawing) conversion.
        private static System.Drawing.Bitmap BitmapImageToBitmap(BitmapImage bitmapImage)
        {
            // The WPF image is encoded as BMP into memory so GDI+ can decode it from that stream.
            using (System.IO.MemoryStream outStream = new System.IO.MemoryStream())
            {
                System.Windows.Media.Imaging.BitmapEncoder enc =
                    new System.Windows.Media.Imaging.BmpBitmapEncoder();
                enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                // A Bitmap built from a stream needs that stream to stay open, so a copy is
                // returned and both the stream and the first Bitmap can be disposed.
                using (System.Drawing.Bitmap bitmap =
                    new System.Drawing.Bitmap(outStream))
                    return new System.Drawing.Bitmap(bitmap);
            }
        }

        //convert Bitmap(Drawing type) to BitmapSource
        private static BitmapSource BitmapToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            // GetHbitmap allocates a GDI object that .NET does not free, hence the DeleteObject in
            // finally, which also runs if the conversion throws.
            var bitmapData = bitmap.GetHbitmap();

            BitmapSource bitmapSource;
            //convert Bitmap (GDI+) to an BitmapSource.
            try
            {
                // Int32Rect.Empty converts the whole bitmap, and the handle is deleted right
                // after, so the result cannot depend on it.
                bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                bitmapData, IntPtr.Zero, Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                //prevent memory leak.
                DeleteObject(bitmapData);
            }

            return bitmapSource;
        }

        //resize Bitmap
        private static System.Drawing.Bitmap ResizeImage(System.Drawing.Image image, int width, int height)
        {
            var destRect = new System.Drawing.Rectangle(0, 0, width, height);
            var destImage = new System.Drawing.Bitmap(width, height);

            // Copying the source DPI keeps the resized icon at the same physical scale per pixel.
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = System.Drawing.Graphics.FromImage(destImage))
            {
                // SourceCopy replaces destination pixels, including transparency, instead of
                // blending them with the empty canvas.
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                {
                    // TileFlipXY mirrors the image at its edges so bicubic sampling near the
                    // border does not pull in a dark fringe.
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height,
                            System.Drawing.GraphicsUnit.Pixel, wrapMode);
                }
            }

            // The caller owns and must dispose the returned bitmap; ScaledIcon does so.
            return destImage;
        }

        //call conversions
        private static BitmapSource ScaledIcon(BitmapImage large_icon, int w, int h)
        {
            // Both intermediate GDI+ bitmaps are disposed before the caller uses the returned
            // BitmapSource.
            using (System.Drawing.Bitmap bitmap = BitmapImageToBitmap(large_icon))
            using (System.Drawing.Bitmap resized = ResizeImage(bitmap, w, h))
                return BitmapToBitmapSource(resized);
        }


        #endregion

        #region Ribbon Panel
        //Create or get ribbon panel
        public RibbonPanel RibbonPanel(UIControlledApplication a, string ribName)
        {
            string tab = "dalvovio";
            RibbonPanel ribbonPanel = null;

            try
            {
                // Revit throws if the tab already exists, so every call after the first ends in
                // HandleError and reuses the existing tab.
                a.CreateRibbonTab(tab);
            }
            catch (Exception ex)
            { Util.HandleError(ex); }

            try
            {
                // Likewise, an existing panel of this name makes this throw, and the lookup below
                // still finds it.
                a.CreateRibbonPanel(tab, ribName);
            }
            catch (Exception ex)
            { Util.HandleError(ex); }

            List<RibbonPanel> panels = a.GetRibbonPanels(tab);
            // If several panels share the name the last one wins; if none matches, null is
            // returned.
            foreach (RibbonPanel p in panels.Where(p => p.Name == ribName))
            {

                ribbonPanel = p;
            }

            return ribbonPanel;
        }
        #endregion Ribbon Panel Source

        public Element PickInstance(UIApplication uiapp, String parameter, int funcCase)
        {
            try
            {
                // Unlike PickObject, this returns the raw picked element of any category and
                // leaves reading parameters to GetParaValue.
                Reference r = uiapp.ActiveUIDocument.Selection.PickObject
                    (Autodesk.Revit.UI.Selection.ObjectType.Element, "Select Object");

                Element e = this.document.
                    GetElement(r.ElementId);

                return e;

            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
            }
            catch (Autodesk.Revit.Exceptions.ForbiddenForDynamicUpdateException)
            {
                // Both this and a cancel return null, but a cancel reaches null through the return
                // at the end without showing a dialog.
                return null;
            }
            catch (Exception)
            {
                String alert = res_mng.GetString("simNotFnd");
                // Same mapping as in PickObject: only funcCase 1 uses genNotFnd, and the other
                // values show simNotFnd.
                switch (funcCase)
                {
                    case 0:
                        String notfound = res_mng.GetString("simNotFnd");
                        TaskDialog.Show("dalvovio", notfound);
                        break;
                    case 1:
                        String dDatafound = res_mng.GetString("genNotFnd");
                        TaskDialog.Show("dalvovio", dDatafound);
                        break;
                    case 3:
                        TaskDialog.Show("dalvovio", alert);
                        break;
                    default:
                        TaskDialog.Show("dalvovio", alert);
                        break;
                }

            }

            return null;

        }

        /// <summary>
        /// Searches a family instance's type parameters for the name and returns the first match's
        /// string value. A non-family element, a missing parameter or an empty value all give null.
        /// </summary>
        public String GetParaValue(Element e, string parameter)
        {
            /*if family instance*/
            if (e is FamilyInstance)
            {
                FamilyInstance instance = e as FamilyInstance;
                ParameterSet paraSet = instance.Symbol.Parameters;

                foreach (Parameter para in paraSet)
                {

                    if (para.Definition.Name == parameter)
                    {
                        // Every match also overwrites the shared startUrl, even with null, so a
                        // later window method that reads startUrl sees this value.
                        startUrl = para.AsString();
                        if (startUrl != null)
                        {
                            return startUrl;

                        }
                        return null;
                    }
                }
            }

            return null;
        }


    }



}
