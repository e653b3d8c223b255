/*
 * Home screen listing the days of the current lesson. OnCreateView adds buttons that open the
 * audio, discussion and video fragments through HomeActivity.OnStarFragment. For the
 * "escolasabatina_en" app id it hides some controls and inserts an ad view. Init fills the static
 * Licao on a pool thread, level by level: quarter, then lesson, then days and questions. It reads
 * the local databases and falls back to RestService when fewer than seven days are stored.
 * LoadDiaLicao then, on the UI thread, either binds the days to the list or offers a retry dialog.
 * A timer started during lookup either refreshes the progress text and calls LoadDiaLicao again,
 * or stops itself, depending on IsLoad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.IO;
using Java.Lang;
using Environment = Android.OS.Environment;
using Com.Cengalabs.Flatui.Views;
using Fragment = Android.Support.V4.App.Fragment;
using AlertDialog = Android.Support.V7.App.AlertDialog;


namespace EscolaSabatina.Android
{
    public class HomeFragment : Fragment
    {
        private View _view { get; set; }
        private LicaoDiaAdapter _listviewAdapter { get; set; }
        private ListView _listView { get; set; }
        /// <summary>
        /// Static, so it outlives this fragment. A new HomeFragment skips the lookup and binds
        /// straight away when Licao already holds days.
        /// </summary>
        public static LicaoSemanaResult Licao { get; set; }
        private LinearLayout _layout_progress { get; set; }
        private LinearLayout _layout_licao_content { get; set; }
        
        private TextView _nome_progress { get; set; }
        private TextView _licao_titulo { get; set; }


        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, which is why t_Elapsed goes through
        /// RunOnUiThread before touching views.
        /// </summary>
        private System.Timers.Timer t { get; set; }
        public Button _buttonVideo { get; set; }
        public Button _btn_refresh { get; set; }
        public int timeCount { get; set; }
        private bool IsLoad { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.HasOptionsMenu = true;
            _view = inflater.Inflate(Resource.Layout.FragmentHome, null);
            var card_banner = _view.FindViewById<RelativeLayout>(Resource.Id.fragment_home_relative_banner);
            var linearlayout_acoes = _view.FindViewById<LinearLayout>(Resource.Id.fragment_home_linearlayout_acoes);

            var button_podcast = new FlatButton(Activity);
            button_podcast.Text = "Audios";
            
            button_podcast.Click += (e, i) => { HomeActivity.OnStarFragment(new AudioFragment()); };
            linearlayout_acoes.AddView(button_podcast);
            // The whole first action row is hidden, so the Audios button is out of view whatever
            // the app id check below does.
            linearlayout_acoes.Visibility = ViewStates.Invisible;
            var linearlayout_acoes2 = _view.FindViewById<LinearLayout>(Resource.Id.fragment_home_linearlayout_acoes2);

            var button_coment = new FlatButton(Activity);
            button_coment.Text = "Discusão";

            button_coment.Click += (e, i) => { HomeActivity.OnStarFragment(new ComentarioFragment()); };
            linearlayout_acoes2.AddView(button_coment);

            var linearlayout_acoes3 = _view.FindViewById<LinearLayout>(Resource.Id.fragment_home_linearlayout_acoes3);
            var button_video = new FlatButton(Activity);
            button_video.Text = "Videos";
            
            button_video.Click += (e, i) => { HomeActivity.OnStarFragment(new VideoFragment()); };
            linearlayout_acoes3.AddView(button_video);
            // For this app id, the audio and video buttons and the banner card are hidden, and an
            // ad view is added if the renderer provides one.
            if (RestService.appID == "escolasabatina_en")
            {
                button_podcast.Visibility = ViewStates.Invisible;
                button_video.Visibility=ViewStates.Invisible;
                card_banner.Visibility=ViewStates.Invisible;

                var linearLayoutAdView = _view.FindViewById<LinearLayout>(Resource.Id.fragment_home_ad_linearlayout);
                AdMobRenderer adMobRenderer = new AdMobRenderer(Activity);
                if (adMobRenderer.GetAdView() != null)
                    linearLayoutAdView.AddView(adMobRenderer.GetAdView());

            }
            #region declarações

            _layout_licao_content = _view.FindViewById<LinearLayout>(Resource.Id.fragment_home_linearlayaout_licao_content);
            _layout_progress = _view.FindViewById<LinearLayout>(Resource.Id.fragment_home_linearlayaout_progress);
            _nome_progress = _view.FindViewById<TextView>(Resource.Id.fragment_home_txt_nome_progress);
            _listView = _view.FindViewById<ListView>(Resource.Id.fragment_home_list);
            _listView.ItemClick += _listView_Click;
            _licao_titulo = _view.FindViewById<TextView>(Resource.Id.txt_home_titulo);
            // Uses the size chosen on the settings screen, read once when the view is created.
            _licao_titulo.TextSize = HomeActivity.TextSize;

            #endregion


            #region inicialização
            t = new System.Timers.Timer();
            // The first tick comes after 10 seconds; t_Elapsed can shorten later ticks to 5
            // seconds.
            t.Interval = 10000;
            t.Elapsed += t_Elapsed;
            #endregion

            Init();
            return _view;
        }

        public override void OnDestroyView()
        {
            // Stops the timer so no tick reaches RunOnUiThread after the view is gone.
            t.Stop();
            base.OnDestroyView();
        }

        private void _buttonVideo_Click(object sender, EventArgs e)
        {
            // Opens the video screen only after LoadDiaLicao has stored a lesson Guid in
            // VideoFragment.GuidLicao.
            if (VideoFragment.GuidLicao != string.Empty && VideoFragment.GuidLicao != null)
            {

                HomeActivity.OnStarFragment(new VideoFragment());
            }
        }

        private void Init()
        {
            // Shows the progress layout and hides the content before the background work starts.
            Load(true);
            // TaskScheduler.Default forces a pool thread whatever scheduler is current, so every
            // view update inside goes through RunOnUiThread.
            Task.Factory.StartNew(() =>
                     {

                         // The lookup runs only when Licao has no days; otherwise control goes
                         // straight to LoadDiaLicao.
                         if (Licao == null || Licao.licaoDia == null || Licao.licaoDia.Count <= 0)
                         {
                             if (Licao == null)
                                 Licao = new LicaoSemanaResult();
                             t.Start();
                             Activity.RunOnUiThread(() =>
                             {
                                 _nome_progress.Text = Activity.Resources.GetString(Resource.String.fragment_home_msg_checklicaosemana);
                             });
                             // Each level is filled only if missing. A retry from the failure
                             // dialog reuses the quarter or lesson found by an earlier attempt.
                             if (Licao.trimestre == null)
                             {
                                 Licao.trimestre = new TrimestreDatabase(Activity).GetLast();
                             }
                             if (Licao.trimestre != null)
                             {
                                 Activity.RunOnUiThread(() =>
                                 {
                                     _nome_progress.Text = Activity.Resources.GetString(Resource.String.fragment_home_msg_checklicaotrimestre);
                                 });
                                 if (Licao.licao == null)
                                 {
                                     Licao.licao = new LicaoDatabase(Activity).GetLast(Licao.trimestre.Guid);
                                 }
                             }


                             // Without a lesson, days and questions are left as they are, and
                             // LoadDiaLicao shows the failure dialog when there are no days.
                             if (Licao.licao != null)
                             {
                                 Licao.licaoDia = new LicaoDiaDatabase(Activity).GetToLicao(Licao.licao.Guid);
                                 Activity.RunOnUiThread(() =>
                                 {
                                     _nome_progress.Text = Activity.Resources.GetString(Resource.String.fragment_home_msg_checklicaodia);
                                 });
                                 // Fewer than seven stored days triggers a fetch. For example,
                                 // with 5 stored days, a fetched non-empty list replaces them,
                                 // otherwise the 5 remain; either way the result is sorted by
                                 // Data, and a null list stays null.
                                 if (Licao.licaoDia == null || Licao.licaoDia.Count() < 7)
                                 {
                                     var content = new RestService(Activity).GetLicaoConteudo(Licao.licao.Guid);
                                     if (content != null && content.licaoDia.Count() > 0)
                                         Licao.licaoDia = content.licaoDia;
                                     Licao.licaoDia = Licao.licaoDia?.OrderBy(x => x.Data).ToList();
                                     if (content != null && content.perguntas.Count() > 0)
                                         Licao.perguntas = content.perguntas;
                                 }
                                 else
                                 {

                                     // With seven or more stored days, they are sorted by date,
                                     // entries with equal Titulo are collapsed through
                                     // Ext.DistinctBy, and the questions of each remaining day are
                                     // collected from PerguntaDatabase.
                                     Licao.licaoDia = Ext.DistinctBy(Licao.licaoDia.OrderBy(x => x.Data), (x, y) => x.Titulo == y.Titulo).ToList();

                                     Licao.perguntas = new List<Pergunta>();
                                     foreach (var item in Licao.licaoDia)
                                     {
                                         Licao.perguntas.AddRange(new PerguntaDatabase(Activity).GetToLicao(item.Guid));
                                     }
                                 }
                             }
                         }
                         // Called on both paths; LoadDiaLicao switches to the UI thread itself.
                         LoadDiaLicao();
                     }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);

        }

        void t_Elapsed(object sender, ElapsedEventArgs e)
        {

            Activity.RunOnUiThread(() =>
             {
                 if (IsLoad)
                 {

                     // When the progress text differs from the week message, it is reset, the
                     // interval drops to 5000 ms, and the timer restarts. The next tick, seeing
                     // that text, calls LoadDiaLicao.
                     if (_nome_progress.Text != Activity.Resources.GetString(Resource.String.fragment_home_msg_checklicaosemana))
                     {

                         _nome_progress.Text = Activity.Resources.GetString(Resource.String.fragment_home_msg_checklicaosemana);
                         t.Interval = 5000;
                         t.Start();
                     }
                     else
                     {


                         LoadDiaLicao();
                     }


                 }
                 else
                 {
                     // While IsLoad is false, a tick only stops the timer.
                     t.Stop();
                 }
             });

        }

        private void LoadDiaLicao()
        {
            Activity.RunOnUiThread(() =>
            {
                if (Licao != null && Licao.licaoDia != null && Licao.licaoDia.Count > 0)
                {
                    #region adapter

                    // The adapter is built from the same list that _listView_Click indexes by
                    // position.
                    _listviewAdapter = new LicaoDiaAdapter(Activity, Licao.licaoDia);
                    _listView.Adapter = _listviewAdapter;


                    #endregion
                    if (Licao.licao != null)
                    {
                        // Records the lesson Guid so the video screen and _buttonVideo_Click can
                        // find the current lesson.
                        VideoFragment.GuidLicao = Licao.licao.Guid;
                        _licao_titulo.Text = Licao.licao.Title;
                    }

                }
                else
                {
                    // No days were found. Yes reruns Init with whatever Licao already holds; no
                    // only disposes the builder.
                    View dialogView = Activity.LayoutInflater.Inflate(Resource.Layout.MyDialogLayout, null);
                    AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
                    var ausente = dialogView.FindViewById<TextView>(Resource.Id.customView_text);
                    ausente.Text = Activity.Resources.GetString(Resource.String.fragment_home_msg_nolicao);
                    ausente.TextSize = HomeActivity.TextSize;
                    builder.SetView(dialogView);
                    builder.SetPositiveButton(Activity.Resources.GetString(Resource.String.applicationMSGsimnao), (e, i) =>
                    {
                        Init();


                    });
                    builder.SetNegativeButton(Activity.Resources.GetString(Resource.String.applicationMSGnao), (e, i) =>
                    {
                        builder.Dispose();

                    });
                    builder.Show();
                }

                // Runs on both branches, stopping the timer and swapping the progress layout back
                // to the content.
                Load(false);
            });
        }


        void _listView_Click(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The position indexes Licao.licaoDia, the list the adapter was built from.
            var licaodia = Licao.licaoDia[e.Position];
            LicaoFragment._licao = licaodia;
            // Questions are filtered by the day's Guid from those gathered during loading. If none
            // were gathered, they are read from PerguntaDatabase for that day.
            LicaoFragment._perguntas =Licao.perguntas!=null? Licao.perguntas.Where(x=>x.GuidLicaoDia==licaodia?.Guid).ToList():new PerguntaDatabase(Activity).GetToLicao(licaodia.Guid);
             HomeActivity.OnStarFragment(new LicaoFragment());
        }

        /// <summary>
        /// The content flag is applied first, and the isload branch overrides it. For example,
        /// Load(true, true) still ends with the content invisible. Load(false) also stops the
        /// timer.
        /// </summary>
        private void Load(bool isload, bool content = false)
        {
            if (content)
            {
                _layout_licao_content.Visibility = ViewStates.Visible;
            }
            if (isload)
            {
                _layout_licao_content.Visibility = ViewStates.Invisible;
                _layout_progress.Visibility = ViewStates.Visible;
            }
            else
            {
                t.Stop();
                _layout_licao_content.Visibility = ViewStates.Visible;
                _layout_progress.Visibility = ViewStates.Invisible;
            }


        }

    }
}
