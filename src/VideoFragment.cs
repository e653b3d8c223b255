/*
 * Lists videos and opens a tapped one outside the app. OnCreateView shows the shared interstitial
 * ad when one exists and calls CarregaDados. CarregaDados reads videos from the local database,
 * asks the REST service when that yields none, and binds the result. Both lookups run only when
 * the static GuidLicao is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.Support.V4.Widget;

namespace EscolaSabatina.Android
{
	public class VideoFragment : Fragment
	{
		public static string GuidLicao { get; set; }

		View _view { set; get; }
		LinearLayout layout_licaoantiga_progress { set; get; }
		ListView listView { set; get; }
		Spinner spinner_trimestre { set; get; }
		Spinner spinner_ano { set; get; }
		Button btn_buscarlicao { set; get; }

		List<Video> Lista { get; set; }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			HasOptionsMenu = true;
			_view = inflater.Inflate(Resource.Layout.Videos, null);

			listView = _view.FindViewById<ListView>(Resource.Id.videosListView);
			listView.ItemClick += ListViewClick;

			layout_licaoantiga_progress = _view.FindViewById<LinearLayout>(Resource.Id.layout_trimestre_progress);
			if(HomeActivity._adsInterstitial!=null)
                   HomeActivity._adsInterstitial.Show();
			CarregaDados();
			return _view;
		}

		void ListViewClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			var item = Lista[e.Position];

			// ACTION_VIEW on the video's Url lets the system choose the app that handles it.
			StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(item.Url)));
		}

		async void CarregaDados()
		{
            Lista = new List<Video>();
			Loading(true);
			await System.Threading.Tasks.Task.Run(() =>
			{
				try
				{
					if (Lista == null || Lista.Count() <= 0)
					{
						DadosDB();
						// A database result that is non-null but empty still falls through to the
						// web lookup.
						if (Lista == null || Lista.Count() <= 0)
						{
							DadosWeb();
						}
					}
				}
				catch (Exception) { }
			});
			// When no videos were found, no adapter is bound and only the progress layout is
			// hidden.
			if (Lista != null && Lista.Count() > 0)
			{
				listView.Adapter = new VideoAdapter(Lista);
			}
			Loading(false);
		}
		void DadosWeb()
		{
			if (!string.IsNullOrEmpty(GuidLicao))
			{
				var x = new RestService(Activity).GetVideos();
				if (x != null && x.Count()>0)
				{
                    Lista = x;
				}
			}
		}
		void DadosDB()
		{
			if (!string.IsNullOrEmpty(GuidLicao))
			{
				var ox = new VideoDatabase(Activity).ListNull();
			    
				if (ox != null)
				{
					Lista = ox;
				}
			}
		}
		void Loading(bool v)
		{
			// Only the progress layout is toggled here; the list's visibility is not changed.
			if (v)
			{
				layout_licaoantiga_progress.Visibility = ViewStates.Visible;
			}
			else
			{
				layout_licaoantiga_progress.Visibility = ViewStates.Invisible;
			}
		}
	}
}
