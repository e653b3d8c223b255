/*
 * Displays an about page in a WebView. CarregaDados, called from OnCreateView before the view is
 * returned, fetches the page text from the REST service, configures the WebView, places the text
 * into a fixed HTML template and loads it. The nested CustomWebChromeClient then shows or hides
 * the progress layout as loading advances.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.Support.V4.Widget;
using Android.Webkit;

namespace EscolaSabatina.Android
{
	public class SobreFragment : Fragment
	{
		View _view { set; get; }
		WebView _webView { set; get; }

		ProgressBar sobre_progress { set; get; }
		/// <summary>
		/// This is static so that the nested client, which holds no fragment reference, can reach
		/// it. Each OnCreateView points it at the newest layout.
		/// </summary>
		static LinearLayout layout_sobre_progress { set; get; }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			HasOptionsMenu = true;
			_view = inflater.Inflate(Resource.Layout.Sobre, null);
			layout_sobre_progress = _view.FindViewById<LinearLayout>(Resource.Id.layout_sobre_progress);
			sobre_progress = _view.FindViewById<ProgressBar>(Resource.Id.sobre_progress);
			_webView = _view.FindViewById<WebView>(Resource.Id.sobre_para_webview);

			CarregaDados();
			return _view;
		}

		void CarregaDados()
		{
			if (_webView != null)
			{
				var param = new RestService(Activity).SobreAppicativo();
				_webView.Settings.AllowContentAccess = true;
				_webView.Settings.LoadsImagesAutomatically = true;
				_webView.Settings.JavaScriptEnabled = true;
				_webView.Settings.UseWideViewPort = true;
				_webView.Settings.LoadWithOverviewMode = true;
				_webView.Settings.JavaScriptCanOpenWindowsAutomatically = true;
				_webView.Settings.DomStorageEnabled = true;
				_webView.Settings.AllowFileAccess = true;
				// Access from file pages to other file or universal URLs is turned off on Jelly
				// Bean MR1 and later. Older versions keep their defaults.
				if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
				{
					_webView.Settings.AllowFileAccessFromFileURLs = false;
					_webView.Settings.AllowUniversalAccessFromFileURLs = false;
				}
				_webView.Settings.AllowContentAccess = true;
				_webView.Settings.BuiltInZoomControls = true;
				_webView.SetInitialScale(1);
				_webView.SetWebChromeClient(new CustomWebChromeClient());

				// The template's 250% font size enlarges the inserted text, and the literal token
				// strUrl marks where the content goes.
				var data = @"<html>
                                <head>
                                    <meta name=""viewport"" content=""target-densitydpi=high-dpi"" />
                                    <meta name=""viewport"" content=""width=device-width, initial-scale=1"">
                                </head>
                                <body>
                                    <div style=""font-size:250%"">
                                        strUrl
                                    <div>  
                                </body>
                                <script type=""text / javascript"">
                                    window.onload = function(e){

                                    }
                                </script>
                            </html>";

				// A null result from the service falls back to a fixed credits paragraph.
				// Otherwise param.Value is inserted as HTML markup.
				data = data.Replace("strUrl", param != null ? param.Value : @"
                        <p>Developed by Example Studio.<br />Responsible Jane Doe</p><p>&nbsp;</p>
                     ");


				// The page is loaded as UTF-8 text/html from the built string rather than fetched
				// from a URL.
				_webView.LoadDataWithBaseURL("", data, "text/html", "UTF-8", null);
			}
		}
        /// <summary>
        /// Metodo utilizado para mostra ou esconder o progress bar
        /// </summary>
		public class CustomWebChromeClient : WebChromeClient
		{
			public override void OnProgressChanged(WebView view, int newProgress)
			{
				// A value of 100 means loading has finished. Every lower value shows the progress
				// layout again.
				if (newProgress == 100)
				{
					layout_sobre_progress.Visibility = ViewStates.Invisible;
				}
				else
				{
					layout_sobre_progress.Visibility = ViewStates.Visible;
				}
				base.OnProgressChanged(view, newProgress);
			}
		}
	}
}
