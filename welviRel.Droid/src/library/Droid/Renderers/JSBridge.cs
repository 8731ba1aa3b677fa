/*
 * Exposed to page JavaScript, it forwards each string a page sends to the renderer's Xamarin.Forms
 * element, holding the renderer weakly so the bridge does not keep it alive.
 */
using Android.Webkit;
using welviRel.Controls;

using Java.Interop;
using System;

namespace welviRel.library.Droid.Renderers
{

    public class JSBridge : Java.Lang.Object
    {

        private readonly WeakReference<HybridWebViewRenderer> hybridWebViewRenderer;



        public JSBridge(HybridWebViewRenderer hybridRenderer)
        {

            this.hybridWebViewRenderer = new WeakReference<HybridWebViewRenderer>(hybridRenderer);

        }

        /// <summary>
        /// Both attributes are needed for the page to reach this method under the name
        /// invokeAction.
        /// </summary>
        [JavascriptInterface]

        [Export("invokeAction")]

        public void InvokeAction(string data)
        {

            // Once the renderer is collected, calls are dropped.
            if (this.hybridWebViewRenderer != null && this.hybridWebViewRenderer.TryGetTarget(out HybridWebViewRenderer hybridRenderer))

            {

                hybridRenderer.Element.InvokeJavaScriptAction(data);
                
            }

        }

    }
}
