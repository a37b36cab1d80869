/*
 * Shows online help pages in an embedded WebBrowser, either inside the application (first
 * constructor) or as a dedicated help window (second constructor) that another window drives
 * through WM_COPYDATA messages. ShowHelp starts a background thread running GetHelp, which asks
 * the help server for the URL of a help ID and hands navigation to the UI thread through
 * NavigateBrowser. Any failure is written as HTML to HelpError.html in the documents path, and
 * that page is shown instead. The search bar sends queries to the help site's search page. The
 * find box highlights matches by rewriting the current page's body, restoring the cached original
 * HTML before each new find.
 */
using System;
using System.Windows.Forms;
using TelleRa.DotNet;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.UserInterface;
using System.Runtime.InteropServices;
using System.Text;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.BackwardCompatibility;

namespace TelleRa.Help {
    public partial class frmHelp : Form {

        /// <summary>
        /// Either a help ID or a direct URL prefixed with "{URL:}"; GetHelp reads it, so ShowHelp
        /// sets it before starting the thread.
        /// </summary>
        private string currentHelpID;
        private string version;
        /// <summary>
        /// Background thread of the lookup in progress; it is null when none is running and is
        /// reset in GetHelp's finally block.
        /// </summary>
        private System.Threading.Thread getHelp = null;
        private string userLogin;
        private string customerKey;
        /// <summary>
        /// Window that receives the position report when a dedicated help window closes.
        /// </summary>
        private IntPtr callbackHwnd;
        private SearchBar searchBar;
        /// <summary>
        /// Page shown before the first non-empty search; an empty search navigates back to it and
        /// clears it.
        /// </summary>
        private string urlBeforeSearch;
        private Boolean dedicatedHelpMode;
        /// <summary>
        /// Expected as five colon-separated parts, left:top:width:height:state; frmHelp_Load
        /// applies only the first four.
        /// </summary>
        private string lastPositionInfo;
        /// <summary>
        /// lastURL and originalHTML cache the unhighlighted body of the page FindInDocument last
        /// searched; both are cleared whenever a document finishes loading.
        /// </summary>
        private string lastURL;
        private string originalHTML;

        /// <summary>
        /// Win32 WM_COPYDATA message number, handled in WndProc.
        /// </summary>
        public const int WM_COPY_DATA = 0x4A;

        /// <summary>
        /// A null Connection leaves userLogin and customerKey null, so window settings are neither
        /// restored on load nor saved on close.
        /// </summary>
        public frmHelp(DBConnection Connection) {
            this.InitializeComponent();

            // create the search bar and add it to the toolbar
            this.searchBar = new SearchBar();
            ToolStripControlHost host = new ToolStripControlHost(this.searchBar, "SearchBar");
            host.BackColor = System.Drawing.Color.Transparent;
            host.AutoSize = false;
            // The host's width is 1.75 times UI.CurrentDPI.Width, rounded, so a value of 96 gives
            // 168 pixels.
            host.Width = Convert.ToInt32(UI.CurrentDPI.Width * 1.75);
            this.toolbar.Items.Add(host);

            // add label to left of search bar
            ToolStripLabel label = new ToolStripLabel("Search Online Help:");
            label.BackColor = System.Drawing.Color.Transparent;
            label.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            label.AutoSize = true;
            this.toolbar.Items.Add(label);

            // reposition so that they are on the right
            host.Alignment = ToolStripItemAlignment.Right;
            // Right-aligned items are laid out from the right edge in the order they were added,
            // so the host, added first, ends up rightmost.
            label.Alignment = ToolStripItemAlignment.Right;

            // make sure we don't actually do a search
            this.searchBar.AutomaticSearchAcceptance = false;
            this.searchBar.PerformSearch += new SearchBar.PerformSearchHandler(searchBar_PerformSearch);

            version = MFHelp.CurrentHelpVersion;
            if (Connection != null) {
                userLogin = Connection.UserLogin;
                customerKey = Connection.LicenseInfo.LicenseKey;
            }
            browser.CanGoBackChanged += new EventHandler(browser_CanGoBackChanged);
            browser.CanGoForwardChanged += new EventHandler(browser_CanGoForwardChanged);
            browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(browser_DocumentCompleted);
        }

        /// <summary>
        /// Dedicated mode: HelpID is not shown here but in frmHelp_Load, once the window exists.
        /// </summary>
        public frmHelp(string CustomerKey, string UserLogin, string HelpID, IntPtr CallbackHwnd, string LastPositionInfo) {
            this.InitializeComponent();

            // create the search bar and add it to the toolbar
            this.searchBar = new SearchBar();
            ToolStripControlHost host = new ToolStripControlHost(this.searchBar, "SearchBar");
            host.BackColor = System.Drawing.Color.Transparent;
            host.AutoSize = false;
            host.Width = Convert.ToInt32(UI.CurrentDPI.Width * 1.75);
            this.toolbar.Items.Add(host);

            // add label to left of search bar
            ToolStripLabel label = new ToolStripLabel("Search Online Help:");
            label.BackColor = System.Drawing.Color.Transparent;
            label.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            label.AutoSize = true;
            this.toolbar.Items.Add(label);

            // reposition so that they are on the right
            host.Alignment = ToolStripItemAlignment.Right;
            label.Alignment = ToolStripItemAlignment.Right;

            // make sure we don't actually do a search
            this.searchBar.AutomaticSearchAcceptance = false;
            this.searchBar.PerformSearch += new SearchBar.PerformSearchHandler(searchBar_PerformSearch);

            version = MFHelp.CurrentHelpVersion;
            userLogin = UserLogin;
            customerKey = CustomerKey;
            callbackHwnd = CallbackHwnd;
            browser.CanGoBackChanged += new EventHandler(browser_CanGoBackChanged);
            browser.CanGoForwardChanged += new EventHandler(browser_CanGoForwardChanged);
            browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(browser_DocumentCompleted);

            this.dedicatedHelpMode = true;
            currentHelpID = HelpID;

            // A null or empty position string leaves lastPositionInfo null, so the form keeps its
            // designer size and position.
            if (LastPositionInfo != null && LastPositionInfo.Length > 0) {
                lastPositionInfo = LastPositionInfo;
            }
        }

        /// <summary>
        /// A new page invalidates the find cache, and the find box is cleared to match.
        /// </summary>
        private void browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e) {
            lastURL = null;
            originalHTML = null;
            this.toolTextFind.Text = "";
        }

        void browser_CanGoForwardChanged(object sender, EventArgs e) {
            this.UpdateBackForward();
        }

        void browser_CanGoBackChanged(object sender, EventArgs e) {
            this.UpdateBackForward();
        }

        public void ShowHelp(string HelpID) {
            // abort any currently open help requests
            if (this.getHelp != null) {
                // Abort stops the earlier lookup; its finally blocks still run and restore the
                // cursor and toolbar.
                this.getHelp.Abort();
                this.getHelp = null;
            }

            // the thread marshals to this window, so its handle is made here, on the window's thread
            if (!this.IsHandleCreated) {
                this.CreateHandle();
            }

            // get the help in a thread
            this.currentHelpID = HelpID;
            // The worker reads currentHelpID, which is why the field is set before the thread
            // starts.
            this.getHelp = new System.Threading.Thread(this.GetHelp);
            this.getHelp.Start();
        }

        /// <summary>
        /// Runs on ShowHelp's worker thread, and also directly on the UI thread when Refresh is
        /// pressed on a local file. Every exception message is an HTML fragment, because the outer
        /// catch turns it into the body of the error page.
        /// </summary>
        public void GetHelp() {
            try {

                if (this.Created == false) {
                    CreateControl();
                }

                // Disables the toolbar while loading, so Back, Forward and Refresh can't start
                // another navigation meanwhile.
                ShowWaitCursor(true);
                string url = null;

                if (currentHelpID.StartsWith("{URL:}")) {
                    // Skips the six characters of "{URL:}" and uses the rest unchanged as the
                    // address.
                    url = currentHelpID.Substring(6, currentHelpID.Length - 6);
                } else {
                    System.Net.WebRequest req = null;
                    System.Net.WebResponse resp = null;
                    System.IO.Stream s = null;
                    System.IO.StreamReader reader = null;
                    try {
                        // make a request to the help server to find the help ID
                        req = System.Net.WebRequest.Create(MFHelp.HelpSiteURL + "/gethelp.aspx?ID=" + this.currentHelpID +
                            "&KEY=" + OldMFEncryption.Encrypt(this.customerKey) +
                            "&VERSION=" + this.version);

                        resp = req.GetResponse();
                        s = resp.GetResponseStream();
                        reader = new System.IO.StreamReader(s);
                        url = reader.ReadToEnd();
                        // The server's reply body is the URL itself; anything after the first
                        // "<BR>" is dropped. A "<BR>" at position 0 is left in place, because the
                        // test needs an index above 0.
                        if (url.IndexOf("<BR>") > 0) {
                            url = url.Substring(0, url.IndexOf("<BR>"));
                        }
                        // A reply starting with "/" is relative to the help site; for example,
                        // "/x.htm" becomes HelpSiteURL followed by "/x.htm".
                        if (url.StartsWith("/")) {
                            url = MFHelp.HelpSiteURL + url;
                        }

                    } catch (Exception ex) {
                        throw new Exception("TelleRa Online Help isn't available because an error has occurred:<BR>" +
                           ex.Message + "<BR><BR>" +
                           "Please ensure you have a working Internet connection and review the error message above for potential configuration errors on your machine.");
                    } finally {
                        if (reader != null) { reader.Close(); }
                        if (s != null) { s.Close(); }
                        if (resp != null) { resp.Close(); }
                    }
                }

                if (url == null) {
                    throw new Exception("TelleRa Online Help isn't available for this topic at the moment.  Try again in a few minutes.");
                }

                // now make browser navigate to the URL
                try {

                    // verify, update options and navigate the browser to the url on the UI thread
                    this.NavigateBrowser(new Uri(url));

                } catch (UriFormatException) {
                    throw new Exception("The TelleRa Online Help has received an invalid URL: " + url + "<BR><BR>" +
                        "This help topic may be temporarily offline for updating.  " +
                        "If the problems persists, please report this issue to <a target=_blank href=\"http://support.vendor.example\">TelleRa Support</a>.");
                } catch (Exception ex) {
                    throw new Exception("TelleRa Online Help isn't available because an error has occurred:<BR>" +
                           ex.Message + "<BR><BR>" +
                           "Please ensure you have a working Internet connection and review the error message above for potential configuration errors on your machine.");
                }

            } catch (Exception ex) {
                // The error page is rewritten on each failure and then loaded as a local file.
                WriteErrorHTML("<BODY>" + ex.Message + "</BODY>");
                this.NavigateBrowser(new Uri("file://" + Utility.DocumentsPath + "HelpError.html"));
            } finally {
                this.ShowWaitCursor(false);
                this.getHelp = null;
            }
        }

        /// <summary>
        /// Control.Invoke blocks until the UI thread finishes and passes exceptions back, so
        /// GetHelp's catch blocks also see failures from VerifyBrowserIsReady.
        /// </summary>
        private void NavigateBrowser(Uri Url) {

            if (this.InvokeRequired) {
                this.Invoke(new GenericHandler<Uri>(this.NavigateBrowser), new object[] { Url });
                return;
            }

            VerifyBrowserIsReady();
            // Back and Forward are refreshed before navigating; the CanGoBack and CanGoForward
            // events refresh them again once history changes.
            this.UpdateBackForward();
            this.browser.Url = Url;
        }

        /// <summary>
        /// Overwrites any earlier error page.
        /// </summary>
        private void WriteErrorHTML(string ErrorText) {
            System.IO.StreamWriter sw = new System.IO.StreamWriter(Utility.DocumentsPath + "HelpError.html");
            sw.Write(ErrorText);
            sw.Close();
        }

        private void frmHelp_Load(object sender, EventArgs e) {
            // In-app mode restores this user's saved window settings; dedicated mode uses the
            // position passed in by the launching window.
            if (!this.dedicatedHelpMode && this.userLogin != null) {
                FormUI.RetrieveFormSettings(this.userLogin, this);
            } else if (this.dedicatedHelpMode && this.lastPositionInfo != null && this.lastPositionInfo.Length > 0) {
                try {
                    string[] parts = this.lastPositionInfo.Split(":".ToCharArray());
                    // For example, "10:20:800:600:0" sets Left 10, Top 20, Width 800 and Height
                    // 600. A non-numeric part stops the assignments at that field, and the fields
                    // before it stay applied.
                    if (parts.Length == 5) {
                        this.Left = Convert.ToInt32(parts[0]);
                        this.Top = Convert.ToInt32(parts[1]);
                        this.Width = Convert.ToInt32(parts[2]);
                        this.Height = Convert.ToInt32(parts[3]);
                    }
                } catch {
                    // don't care...don't bother doing anything
                }
            }

            // Dedicated mode loads its first topic only here, after the handle that GetHelp
            // marshals to exists.
            if (this.dedicatedHelpMode) {
                this.ShowHelp(this.currentHelpID);
            }
        }

        private void frmHelp_FormClosing(object sender, FormClosingEventArgs e) {
            if (!this.dedicatedHelpMode) {
                if (this.userLogin != null) {
                    FormUI.SaveFormSettings(this.userLogin, this);
                }

                // A modal help window closes, so that (on Mono) the screens its dialog disabled are
                // enabled again; it is only hidden, not disposed.
                if (e.CloseReason == CloseReason.UserClosing && !this.Modal) {
                    // Hiding and cancelling keeps this instance, with its browser history,
                    // available for the next ShowHelp.
                    this.Visible = false;
                    e.Cancel = true;
                    return;
                }
            } else {
                // Produces, for example, "HELPMSG:SAVEFORMSETTINGS:10:20:800:600:0" for a normal
                // window, 0 being FormWindowState.Normal. The receiving window's WndProc passes
                // this prefix on to SaveExternalHelpFormSettings.
                string msg = "HELPMSG:SAVEFORMSETTINGS:" + this.Left.ToString() + ":" + this.Top.ToString() + ":" + this.Width.ToString() + ":" + this.Height.ToString() + ":" + Convert.ToInt32(this.WindowState).ToString();
                MFHelp.SendHelpMessage(msg, this.callbackHwnd);
            }
        }

        public void UpdateBackForward() {

            // Called from the worker thread through NavigateBrowser as well as from browser
            // events, so it re-invokes itself on the UI thread.
            if (this.InvokeRequired) {
                this.Invoke(new GenericHandler(this.UpdateBackForward));
                return;
            }

            this.cmdBack.Enabled = this.browser.CanGoBack;
            this.cmdForward.Enabled = this.browser.CanGoForward;
        }

        public void ShowWaitCursor(bool Show) {

            // GetHelp calls this from its worker thread, so it marshals itself to the UI thread.
            if (this.InvokeRequired) {
                this.Invoke(new GenericHandler<bool>(this.ShowWaitCursor), new object[] { Show });
                return;
            }

            if (Show) {
                this.Cursor = Cursors.WaitCursor;
                this.toolbar.Enabled = false;
            } else {
                this.Cursor = Cursors.Default;
                this.toolbar.Enabled = true;
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            if (keyData == Keys.Escape) {
                // Escape and F5 go through the same handler as toolbar clicks; returning true
                // stops further processing of the key.
                MFToolStripUtility.PerformClick(this.cmdClose, this.toolbar_ItemClicked);
                return true;
            } else if (keyData == Keys.F5) {
                MFToolStripUtility.PerformClick(this.cmdRefresh, this.toolbar_ItemClicked);
                return true;
            } else if(keyData == Keys.Tab) {
                // Tab runs a find when the find box has focus, then still falls through to the
                // base class, so focus moves on.
                if (this.toolTextFind.TextBox.Focused) {
                    this.FindInDocument(this.toolTextFind.Text);
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnPaint(PaintEventArgs e) {

            FormUI.DrawBackground(this, e.Graphics);

        }

        private void toolbar_ItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            // The shared handler also serves the context menu, so each case matches the Name of a
            // designer toolbar or menu item.
            string clicked = MFToolStripUtility.GetCommandName(e.ClickedItem);

            switch (clicked) {
                case "cmdClose":
                    this.Close();
                    break;
                case "cmdBack":
                    this.browser.GoBack();
                    break;
                case "cmdForward":
                    this.browser.GoForward();
                    break;
                case "cmdRefresh":
                    // A local file here is normally the error page, so the lookup of currentHelpID
                    // is retried, synchronously on the UI thread, instead of reloading the stale
                    // file.
                    if (this.browser.Url.IsFile) {
                        this.GetHelp();
                    } else {
                        this.browser.Refresh(WebBrowserRefreshOption.Completely);
                    }
                    break;
                case "cmdHelp":
                    this.ShowHelp("MF_ONLINEHELP");
                    break;
                case "cmdCopy":
                    // Copies the current selection through the document's own Copy command; the
                    // browser's built-in context menu is turned off in the designer.
                    this.browser.Document.ExecCommand("Copy", false, null);
                    break;
                case "cmdPrint":
                    this.browser.ShowPrintPreviewDialog();
                    break;
            }
        }

        /// <summary>
        /// Runs on the UI thread without a worker, so the browser is driven directly rather than
        /// through NavigateBrowser.
        /// </summary>
        private void searchBar_PerformSearch(string SearchText) {

            if (SearchText == null || SearchText.Length == 0) {

                if (this.urlBeforeSearch != null) {
                    this.browser.Url = new Uri(this.urlBeforeSearch);
                }
                this.urlBeforeSearch = null;
                return;
            }

            // Only the first search of a run records the page, so clearing the search after
            // several queries returns to the page before all of them.
            if (this.urlBeforeSearch == null) {
                this.urlBeforeSearch = this.browser.Url.ToString();
            }

            if (this.Created == false) {
                CreateControl();
            }

            ShowWaitCursor(true);
            try {
                // The search text is escaped for the query string; for example, "a b" is sent as
                // "a%20b".
                string url = MFHelp.HelpSiteURL + "/searchhelp.aspx?SEARCHTEXT=" + Uri.EscapeDataString(SearchText) +
                    "&KEY=" + OldMFEncryption.Encrypt(this.customerKey) +
                    "&VERSION=" + this.version;

                // now make browser navigate to the URL
                try {
                    VerifyBrowserIsReady();

                    // update options
                    this.UpdateBackForward();

                    // now navigate the browser to the url
                    this.browser.Url = new Uri(url);

                } catch (Exception ex) {
                    throw new Exception("TelleRa Online Help isn't available because an error has occurred:<BR>" +
                           ex.Message + "<BR><BR>" +
                           "Please ensure you have a working Internet connection and review the error message above for potential configuration errors on your machine.");
                }

            } catch (Exception ex) {
                WriteErrorHTML("<BODY>" + ex.Message + "</BODY>");
                this.browser.Url = new Uri("file://" + Utility.DocumentsPath + "HelpError.html");
            } finally {
                ShowWaitCursor(false);
            }
        }

        private void VerifyBrowserIsReady() {

            try {
                // ensure the browser's control is created
                if (this.browser.Created == false) {
                    this.browser.CreateControl();

                    // Polls up to 20 times at 500 ms, which allows about 10 seconds for the
                    // control to be created.
                    for (int i = 0; (i < 20) && (this.browser.Created == false); i++) {
                        System.Threading.Thread.Sleep(500);
                    }

                    if (this.browser.Created == false) {
                        throw new Exception("The internal browser was not initialized in a timely manner.");
                    }
                }

            } catch {
                // couldn't create the control...do not continue
                throw new Exception("The internal browser could not be created to display help.  " +
                    "Please ensure you have Internet Explorer properly installed on this machine.");
            }
        }

        private void toolTextFind_KeyPress(object sender, KeyPressEventArgs e) {
            // Enter runs the find; Handled stops the key from reaching the text box.
            if (e.KeyChar == (char)13) {
                e.Handled = true;
                this.FindInDocument(this.toolTextFind.Text);
            }
        }

        private void FindInDocument(string Text) {

            // A different path or query means a different page, so the cached HTML of the previous
            // page is dropped.
            if (this.lastURL != browser.Url.PathAndQuery) {
                this.lastURL = browser.Url.PathAndQuery;
                this.originalHTML = null;
            }

            if (this.browser.Document == null) { return; }

            // The first find on a page saves the clean body; later finds restore it first, so
            // earlier highlights don't pile up. An empty search only restores the clean page.
            if (this.originalHTML == null) {
                this.originalHTML = this.browser.Document.Body.InnerHtml;
            } else {
                this.browser.Document.Body.InnerHtml = this.originalHTML;
            }

            if (Text.Length > 0) {
                mshtml.IHTMLDocument2 doc = this.browser.Document.DomDocument as mshtml.IHTMLDocument2;
                if (doc != null) {
                    mshtml.IHTMLBodyElement body = doc.body as mshtml.IHTMLBodyElement;
                    if (body != null) {
                        mshtml.IHTMLTxtRange range = body.createTextRange();

                        bool found = false;
                        bool firstoccurance = false;
                        // Searches forward with flags 0, so matching ignores case and doesn't
                        // require whole words; each match is wrapped in a yellow bold span.
                        while (range.findText(Text, 1, 0)) {
                            range.pasteHTML("<span style=\"background-color:yellow;font-weight:bolder\">" + range.htmlText + "</span>");
                            found = true;

                            // Only the first match is scrolled into view.
                            if (!firstoccurance) {
                                range.scrollIntoView(true);
                                firstoccurance = true;
                            }
                        }

                        if (!found) {
                            Err.ShowError(this, "The text was not found on the current page.\r\n\r\nIf you're trying to search the entire Online Help use the search bar on the right.", 
                                MessageBoxIcon.Asterisk, "TelleRa", null, null, "&Don't tell me this again");
                        }
                    }
                }
            }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m) {

            if (m.Msg == WM_COPY_DATA) {
                // LParam points to the sender's COPYDATASTRUCT; the cbData bytes at lpData are
                // copied out and decoded as ASCII.
                COPYDATASTRUCT copystruct = (COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(COPYDATASTRUCT));

                if (copystruct.cbData.ToInt32() > 0) {
                    byte[] byteBuffer = new byte[copystruct.cbData.ToInt32()];
                    Marshal.Copy(copystruct.lpData, byteBuffer, 0, copystruct.cbData.ToInt32());
                    Char[] charBuffer = Encoding.ASCII.GetChars(byteBuffer);
                    string data = new string(charBuffer);

                    // A dedicated window treats the text as a help ID, or a "{URL:}" address, to
                    // show. An in-app window treats a matching prefix as a dedicated window's
                    // position report and ignores any other text.
                    if (this.dedicatedHelpMode) {
                        this.ShowHelp(data);
                    } else if (data.StartsWith("HELPMSG:SAVEFORMSETTINGS:")) {
                        MFHelp.SaveExternalHelpFormSettings(data);
                    }
                }
                // Returns 1 to the sender for every WM_COPYDATA message, including an empty one.
                m.Result = new IntPtr(1);
            }

            base.WndProc(ref m);
        }

        void browser_NewWindow(object sender, System.ComponentModel.CancelEventArgs e) {

            // only handle target=_blank links
            if (this.browser.Document == null ||
                this.browser.Document.ActiveElement == null ||
                this.browser.Document.ActiveElement.TagName.ToLower() != "a" ||
                this.browser.Document.ActiveElement.GetAttribute("target") != "_blank") {
                // Other new-window requests are left alone, so the browser handles them itself.
                return;
            }

            string url = "";
            try {
                // this means a landing page link is loaded in a browser, so open it in another browser instance
                url = this.browser.Document.ActiveElement.GetAttribute("href");

                Uri target;
                // Only absolute http or https addresses are handed to the shell; anything else is
                // dropped without a message.
                if (!Uri.TryCreate(url, UriKind.Absolute, out target) ||
                    (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps)) {
                    return;
                }

                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo() { FileName = target.AbsoluteUri, Verb = "open", UseShellExecute = true });

            } catch (Exception err) {
                Err.ShowError(this, "Error when launching to url \"" + url + "\": " + err.Message);
            } finally {
                // Runs on every path through the try block, including the early return, so a
                // handled _blank link never opens the browser's own window.
                e.Cancel = true;
            }
        }
    }
}
