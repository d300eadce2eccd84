/*
 * Lets the host control how a WPF WebBrowser shows its documents. The constructor hooks two
 * browser events: after each navigation it copies ScriptErrorsSuppressed onto the browser's
 * underlying COM object, and after each load it registers this object as the document's UI handler
 * through ICustomDoc. The browser then calls the IDocHostUIHandler methods. ShowContextMenu reads
 * IsWebBrowserContextMenuEnabled and GetHostInfo reads Flags at the moment of each call, while the
 * remaining methods return fixed codes. The COM declarations at the end describe the interfaces
 * and struct these calls pass through.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace HivModellingTool.Utils
{
    /// <summary>
    /// Border and scroll bar options the hosted browser document is shown with.
    /// </summary>
    [Flags]
    public enum HostUIFlags
    {
        NO3DBORDER = 0x4,
        FLAT_SCROLLBAR = 0x80
    }

    /// <summary>
    /// Becomes the UI handler of every document the WebBrowser loads, so the host decides whether
    /// the browser's context menu shows, how the document is framed, and whether script errors are
    /// reported.
    /// </summary>
    public class WebBrowserHostUIHandler : IDocHostUIHandler
    {
        private const int S_OK = 0;
        private const int S_FALSE = 1;
        /// <summary>
        /// The literal is larger than int.MaxValue, so unchecked is needed to store this HRESULT as
        /// a negative int.
        /// </summary>
        private const int E_NOTIMPL = unchecked((int)0x80004001);

        private readonly WebBrowser _browser;

        public WebBrowserHostUIHandler(WebBrowser browser)
        {
            _browser = browser;
            // Menus show by default. ScriptErrorsSuppressed starts false and Flags starts at 0, so
            // no border or scroll bar options are passed.
            IsWebBrowserContextMenuEnabled = true;
            // Runs on every navigation, so a change to ScriptErrorsSuppressed takes effect at the
            // next navigation, not at once.
            browser.Navigated += (s, e) => ApplyScriptErrorsSuppressed();
            // Registration is repeated after every load because Document then refers to the newly
            // loaded document. A null Document, or one without ICustomDoc, is skipped.
            browser.LoadCompleted += (s, e) =>
            {
                var customDoc = browser.Document as ICustomDoc;
                if (customDoc != null)
                {
                    customDoc.SetUIHandler(this);
                }
            };
        }

        public bool IsWebBrowserContextMenuEnabled { get; set; }

        public bool ScriptErrorsSuppressed { get; set; }

        public HostUIFlags Flags { get; set; }

        /// <summary>
        /// The WPF WebBrowser has no setting for this, so it is set on the underlying browser
        /// object, which exists once a navigation has started.
        /// </summary>
        private void ApplyScriptErrorsSuppressed()
        {
            // Reads a non-public property by reflection. If the property is missing, or no browser
            // object exists yet before the first navigation, activeX is null and nothing is set.
            var activeX = typeof(WebBrowser).GetProperty("ActiveXInstance", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(_browser, null);
            if (activeX != null)
            {
                // Sets Silent by late binding on the COM object, since no typed interface for it
                // is declared.
                activeX.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, activeX, new object[] { ScriptErrorsSuppressed });
            }
        }

        #region IDocHostUIHandler

        int IDocHostUIHandler.ShowContextMenu(int dwID, IntPtr ppt, IntPtr pcmdtReserved, IntPtr pdispReserved)
        {
            // S_OK tells the browser the host has handled the menu, so none is shown.
            return IsWebBrowserContextMenuEnabled ? S_FALSE : S_OK;
        }

        int IDocHostUIHandler.GetHostInfo(ref DOCHOSTUIINFO pInfo)
        {
            // Only dwFlags is written, and the other fields stay as the browser passed them. For
            // example, NO3DBORDER | FLAT_SCROLLBAR gives 0x4 | 0x80 = 0x84.
            pInfo.dwFlags = (int)Flags;
            return S_OK;
        }

        int IDocHostUIHandler.ShowUI(int dwID, IntPtr pActiveObject, IntPtr pCommandTarget, IntPtr pFrame, IntPtr pDoc) { return S_FALSE; }
        int IDocHostUIHandler.HideUI() { return S_OK; }
        int IDocHostUIHandler.UpdateUI() { return S_OK; }
        int IDocHostUIHandler.EnableModeless(bool fEnable) { return S_OK; }
        int IDocHostUIHandler.OnDocWindowActivate(bool fActivate) { return S_OK; }
        int IDocHostUIHandler.OnFrameWindowActivate(bool fActivate) { return S_OK; }
        int IDocHostUIHandler.ResizeBorder(IntPtr prcBorder, IntPtr pUIWindow, bool fFrameWindow) { return S_OK; }
        int IDocHostUIHandler.TranslateAccelerator(IntPtr lpMsg, ref Guid pguidCmdGroup, int nCmdID) { return S_FALSE; }
        int IDocHostUIHandler.GetOptionKeyPath(IntPtr pchKey, int dw) { return S_FALSE; }
        /// <summary>
        /// C# requires out parameters to be assigned, so they are zeroed before the error code is
        /// returned.
        /// </summary>
        int IDocHostUIHandler.GetDropTarget(IntPtr pDropTarget, out IntPtr ppDropTarget) { ppDropTarget = IntPtr.Zero; return E_NOTIMPL; }
        int IDocHostUIHandler.GetExternal(out IntPtr ppDispatch) { ppDispatch = IntPtr.Zero; return E_NOTIMPL; }
        int IDocHostUIHandler.TranslateUrl(int dwTranslate, IntPtr pchURLIn, out IntPtr ppchURLOut) { ppchURLOut = IntPtr.Zero; return S_FALSE; }
        int IDocHostUIHandler.FilterDataObject(IntPtr pDO, out IntPtr ppDORet) { ppDORet = IntPtr.Zero; return S_FALSE; }

        #endregion
    }

    #region COM declarations

    /// <summary>
    /// Sequential layout keeps the fields in declared order, which must match the native struct the
    /// browser fills.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DOCHOSTUIINFO
    {
        public int cbSize;
        public int dwFlags;
        public int dwDoubleClick;
        public IntPtr pchHostCss;
        public IntPtr pchHostNS;
    }

    /// <summary>
    /// PreserveSig makes each method return its HRESULT as an int instead of throwing. The methods
    /// are declared in vtable order, so reordering them would send calls to the wrong slot.
    /// </summary>
    [ComImport, Guid("BD3F23C0-D43E-11CF-893B-00AA00BDCE1A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDocHostUIHandler
    {
        [PreserveSig] int ShowContextMenu(int dwID, IntPtr ppt, IntPtr pcmdtReserved, IntPtr pdispReserved);
        [PreserveSig] int GetHostInfo(ref DOCHOSTUIINFO pInfo);
        [PreserveSig] int ShowUI(int dwID, IntPtr pActiveObject, IntPtr pCommandTarget, IntPtr pFrame, IntPtr pDoc);
        [PreserveSig] int HideUI();
        [PreserveSig] int UpdateUI();
        [PreserveSig] int EnableModeless(bool fEnable);
        [PreserveSig] int OnDocWindowActivate(bool fActivate);
        [PreserveSig] int OnFrameWindowActivate(bool fActivate);
        [PreserveSig] int ResizeBorder(IntPtr prcBorder, IntPtr pUIWindow, bool fFrameWindow);
        [PreserveSig] int TranslateAccelerator(IntPtr lpMsg, ref Guid pguidCmdGroup, int nCmdID);
        [PreserveSig] int GetOptionKeyPath(IntPtr pchKey, int dw);
        [PreserveSig] int GetDropTarget(IntPtr pDropTarget, out IntPtr ppDropTarget);
        [PreserveSig] int GetExternal(out IntPtr ppDispatch);
        [PreserveSig] int TranslateUrl(int dwTranslate, IntPtr pchURLIn, out IntPtr ppchURLOut);
        [PreserveSig] int FilterDataObject(IntPtr pDO, out IntPtr ppDORet);
    }

    [ComImport, Guid("3050F3F0-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICustomDoc
    {
        /// <summary>
        /// Without PreserveSig, a failing HRESULT from this call surfaces as an exception inside
        /// the LoadCompleted handler.
        /// </summary>
        void SetUIHandler(IDocHostUIHandler pUIHandler);
    }

    #endregion
}
