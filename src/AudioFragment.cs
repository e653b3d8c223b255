/*
 * Shows a grouped list of audio episodes and opens a tapped episode in an external audio player.
 * On view creation it wires the list, shows the interstitial held by HomeActivity if there is one,
 * and starts CarregaDados. CarregaDados builds Lista on a background task, first from
 * PodCastDatabase and, only when that gives nothing, by fetching each address in PodCast through
 * RestService. Back on the calling context it binds Lista to an ExpandableListAdapter, whose
 * groups are podcasts and children their episodes. The progress layout stays visible while
 * loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Text;
using Android.Content.Res;
using Android.Graphics;
using Fragment = Android.Support.V4.App.Fragment;


namespace EscolaSabatina.Android
{
    public class AudioFragment : Fragment
    {
        /// <summary>
        /// Fetched in this order only when the database yields no podcasts; each non-null result
        /// becomes one group, so a feed that returns null is left out.
        /// </summary>
        public static List<string> PodCast= new List<string> {
        "http://feeds.feedburner.com/RNT_LB?format=xml", "http://feeds.feedburner.com/ContraculturaNT?format=xml", "http://feeds.feedburner.com/manacomcevada?format=xml" };


        public static string GuidLicao { get; set; }
        private View _view { get; set; }
        private LinearLayout layout_licaoantiga_progress { get; set; }
        public static ExpandableListView audio_ex_listview { get; set; }
              private Spinner spinner_trimestre { get; set; }
        private Spinner spinner_ano { get; set; }
        private Button btn_buscarlicao { get; set; }
         /// <summary>
         /// The click handler indexes this list by group and child position, so it must be the same
         /// list that was handed to the adapter.
         /// </summary>
         private List<PodCast> Lista { get; set; }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
        Bundle savedInstanceState)
        {
            this.HasOptionsMenu = true;
            _view = inflater.Inflate(Resource.Layout.FragmentPodCast, null);
            layout_licaoantiga_progress = _view.FindViewById<LinearLayout>(Resource.Id.fragment_licendiaantiga_progress);
            audio_ex_listview = _view.FindViewById<ExpandableListView>(Resource.Id.fragment_audio_ex_listview);
            audio_ex_listview.ChildClick += MyExpandableListview_ChildClick;
            if (HomeActivity._adsInterstitial != null)
            {
                HomeActivity._adsInterstitial.Show();
            }
            CarregaDados();
                 return _view;
        }

        void MyExpandableListview_ChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            // GroupPosition selects the podcast and ChildPosition the episode within it, matching
            // the adapter built from Lista.
            var data = Lista[e.GroupPosition].Episodes[e.ChildPosition];

            Intent intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(global::Android.Net.Uri.Parse(data?.FileUrl), "audio/*");
            Activity.StartActivity(intent);
        }

        private async void CarregaDados()
        {
            
            // Lista is non-null while the task runs, even before the database answers.
            Lista = new List<PodCast>();
            Loading(true);
            await Task.Run(() =>
            {
                try
                {
                    Lista = new PodCastDatabase(Activity).List();                    
                    // A null result is replaced by an empty list so the feed results can be added
                    // to it.
                    if (Lista == null || Lista.Count <= 0)
                    {
                        if (Lista == null)
                        {
                            Lista = new List<PodCast>();
                        }
                       
                        foreach (var item in PodCast)
                        {
                            var result= new RestService(Activity).GetPodCast(item);                            
                            if (result != null)
                                Lista.Add(result);
                        }
                    }

                }
                catch (Exception)
                {
                }
            });

            // Runs after the await. When nothing was loaded, or the task's exception was swallowed
            // before anything was added, no adapter is set and only the progress is hidden.
            if (Lista != null && Lista.Count() > 0)
            {
                #region adapter

                audio_ex_listview.SetAdapter(new ExpandableListAdapter(Activity, Lista));
                #endregion
            }

            Loading(false);
        }
        private void Loading(bool v)
        {
            if (v)
            {
                layout_licaoantiga_progress.Visibility = ViewStates.Visible;
            }
            else
            {
                // Invisible hides the progress but keeps its space in the layout.
                layout_licaoantiga_progress.Visibility = ViewStates.Invisible;
            }
        }
    }
}
