/*
 * Shows a whole week's lesson as one scrolling list: for each day, in date order, a bold title,
 * the content paragraphs with long-press highlighting, and that day's questions with their
 * passages. LoadLicao fetches the days on a background task, first from LicaoDiaDatabase and, when
 * none are stored, from RestService. It then switches to the UI thread to build the views or offer
 * a retry. A ten-second timer runs during loading to change the progress text, and it is stopped
 * when loading finishes or the view is destroyed. All state lives in the static Licao, which must
 * be set before the view is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Media;
using Android.Graphics.Drawables;


namespace EscolaSabatina.Android
{
    public class LicaoTabsFragment : global::Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Shared by every instance. LoadLicao reads Licao.licao and replaces Licao.licaoDia and
        /// Licao.perguntas with what it loads.
        /// </summary>
        public static LicaoSemanaResult Licao { get; set; }
        private global::Android.Views.View _view { get; set; }
        private global::Android.Widget.LinearLayout layout_licaotabprogress { get; set; }
        private global::Android.Widget.TextView licaotab_titleprogress { get; set; }
        private global::Android.Widget.LinearLayout layout_conteudo { get; set; }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so its handler posts to the
        /// UI thread.
        /// </summary>
        private System.Timers.Timer t { get; set; }

        private global::Android.Widget.LinearLayout _adViewContainer { get; set; }
        /// <summary>
        /// The layouts and the timer must exist before LoadLicao runs, because its task starts the
        /// timer and writes the progress label.
        /// </summary>
        public override global::Android.Views.View OnCreateView(
            global::Android.Views.LayoutInflater inflater,
            global::Android.Views.ViewGroup container,
            global::Android.OS.Bundle savedInstanceState)
        {
            HasOptionsMenu = true;
            _view = inflater.Inflate(Resource.Layout.tab_licao_tabs, null);
            layout_conteudo = _view.FindViewById<LinearLayout>(Resource.Id.layout_conteudo);
            layout_licaotabprogress = _view.FindViewById<LinearLayout>(Resource.Id.layout_licaotabprogress);
            licaotab_titleprogress = _view.FindViewById<TextView>(Resource.Id.licaotab_titleprogress);
            // With the default AutoReset, the timer fires every 10000 ms until stopped and
            // rewrites the same text each time.
            t = new Timer();
            t.Interval = 10000;
            t.Elapsed += t_Elapsed;
            LoadLicao();
            HomeActivity.btn_share.Visibility = global::Android.Views.ViewStates.Visible;
            _adViewContainer = _view.FindViewById<LinearLayout>(Resource.Id.layout_adMob);

            if(_adViewContainer != null)
            {
                // The ad view shared through HomeActivity is added only when the container has no
                // children yet.
                if (HomeActivity._adsMob?.GetAdView() != null && _adViewContainer.ChildCount <= 0)
                {
                    _adViewContainer.AddView(HomeActivity._adsMob.GetAdView());
                }
            }

            return _view;
        }

        /// <summary>
        /// Stops the timer so its handler no longer writes to this view's progress label.
        /// </summary>
        public override void OnDestroyView()
        {
            t.Stop();
            base.OnDestroyView();
        }

        /// <summary>
        /// Shows the progress panel, then loads on a task on the default scheduler. Stored data
        /// wins: stored days are sorted by Audio and their questions gathered one day at a time,
        /// and the rest service is called only when no day is stored for Licao.licao.Guid. Licao
        /// itself is dereferenced without a check, so it must not be null.
        /// </summary>
        public void LoadLicao()
        {
            Loading(true);
            Task.Factory.StartNew(() =>
            {
                t.Start();
                Activity.RunOnUiThread(() =>
                {
                    licaotab_titleprogress.Text = Activity.Resources.GetString(Resource.String.licaotab_searching);
                });
                // When Licao.licao is null, licaoDia keeps its old value. A non-empty old list is
                // reused below; otherwise result is null and licaoDia becomes null.
                if (Licao.licao != null)
                    Licao.licaoDia = new LicaoDiaDatabase(Activity).GetToLicao(Licao.licao.Guid);

                if (Licao.licaoDia == null || Licao.licaoDia.Count() <= 0)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        licaotab_titleprogress.Text = Activity.Resources.GetString(Resource.String.licaotab_load);
                    });
                    var result = Licao.licao != null ? new RestService(Activity).GetLicaoConteudo(Licao.licao.Guid) : null;
                    // The remote days are copied into a new list. A null result or missing days
                    // leaves licaoDia null, which leads to the not-published dialog.
                    Licao.licaoDia = result?.licaoDia != null ? new List<LicaoDia>(result.licaoDia) : null;
                    Licao.perguntas = result?.perguntas;
                }
                else
                {
                    // This order is replaced by the date order in ViewLicao before anything is
                    // shown.
                    Licao.licaoDia = Licao.licaoDia.OrderBy(x => x.Audio).ToList();
                    Licao.perguntas = new List<Pergunta>();
                    foreach (var item in Licao.licaoDia)
                    {
                        // Runs one PerguntaDatabase lookup per day. The questions are concatenated
                        // and later matched back to their days by GuidLicaoDia.
                        Licao.perguntas.AddRange(new PerguntaDatabase(Activity).GetToLicao(item.Guid));
                    }
                }

                // Everything from here on touches views, so it runs on the UI thread.
                Activity.RunOnUiThread(() =>
                {
                    HomeActivity._adsInterstitial.Show();
                    // If any day is present, the lesson is shown. Otherwise a dialog reports that
                    // it is not published; its OK button calls LoadLicao again to retry, and its
                    // cancel button disposes the builder. In that case the progress panel stays
                    // visible.
                    if (Licao != null && Licao.licaoDia != null && Licao.licaoDia.Count > 0)
                    {
                        ViewLicao();
                    }
                    else
                    {
                        var viewAux = Activity.LayoutInflater.Inflate(Resource.Layout.alert_message_ok, null);
                        var alert = new global::Android.App.AlertDialog.Builder(Activity);
                        var message = viewAux.FindViewById<global::Android.Widget.TextView>(Resource.Id.alert_message_text);
                        message.Text = Activity.Resources.GetString(Resource.String.licao_dontpublished);
                        message.TextSize = HomeActivity.TextSize;
                        alert.SetView(viewAux);
                        alert.SetPositiveButton(Activity.Resources.GetString(Resource.String.alert_message_ok), delegate (object e, DialogClickEventArgs i)
                           {

                               LoadLicao();
                           });
                        alert.SetNegativeButton(Activity.Resources.GetString(Resource.String.alert_message_cancel), delegate (object e, DialogClickEventArgs i)
                           {

                               alert.Dispose();
                           });
                        alert.Show();
                    }

                    // The timer is stopped on both outcomes, and a retry starts it again.
                    t.Stop();

                });


            }, System.Threading.CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
        }
        /// <summary>
        /// Hides the progress panel and appends views to layout_conteudo without clearing it first.
        /// Days are sorted by Data, and each day's title, paragraphs and questions are added in
        /// that order.
        /// </summary>
        public void ViewLicao()
        {
            Loading(false);
            if (Licao != null && Licao.licaoDia != null)
            {
                Licao.licaoDia = Licao.licaoDia.OrderBy(x => x.Data).ToList();
                foreach (var _licaoDia in Licao.licaoDia)
                {

                    #region view title

                    var viewTitle = new TextView(Activity);
                    viewTitle.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(global::Android.Widget.LinearLayout.LayoutParams.WrapContent, global::Android.Widget.LinearLayout.LayoutParams.WrapContent);
                    viewTitle.Gravity = GravityFlags.Center;
                    viewTitle.SetPadding(0, 3, 0, 3);
                    // Day titles are bold and four units larger than the body text.
                    viewTitle.TextSize = HomeActivity.TextSize + 4;
                    viewTitle.SetTextColor(global::Android.Content.Res.ColorStateList.ValueOf(Color.Black));
                    viewTitle.SetTypeface(viewTitle.Typeface, global::Android.Graphics.TypefaceStyle.Bold);
                    viewTitle.Text = _licaoDia.Titulo;
                    layout_conteudo.AddView(viewTitle);
                    #endregion

                    #region view licaodia
                    if (_licaoDia != null && !string.IsNullOrEmpty(_licaoDia.Content))
                    {
                        // Splitting on "<p>" and then putting the tag back renders each paragraph
                        // separately. For example, "<p>A<p>B" gives "<p>A" and "<p>B", and any
                        // text before the first tag becomes its own paragraph.
                        foreach (var item in _licaoDia.Content.Split(new string[] { "<p>" }, StringSplitOptions.RemoveEmptyEntries).Select(l => "<p>" + l).ToList())
                        {
                            var txtviewLicao = new TextView(Activity);
                            txtviewLicao.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(global::Android.Widget.LinearLayout.LayoutParams.WrapContent, global::Android.Widget.LinearLayout.LayoutParams.WrapContent);
                            txtviewLicao.TextSize = HomeActivity.TextSize;
                            var select = new SelectTextDatabase(Activity).IsSelect(item);
                            if (select)
                            {
                                txtviewLicao.SetBackgroundColor(Color.ParseColor("#FFFF99"));
                                // Hint serves as the highlight flag that the long-press handler
                                // reads. An unhighlighted paragraph has no hint at first.
                                txtviewLicao.Hint = "#FFFF99";
                            }
                            else
                            {
                                txtviewLicao.SetBackgroundColor(Color.ParseColor("#FFFFFF"));
                            }
                            txtviewLicao.SetTextColor(global::Android.Content.Res.ColorStateList.ValueOf(Color.Black));
                            txtviewLicao.TextFormatted = Html.FromHtml(item);
                            // A click only makes the paragraph focusable.
                            txtviewLicao.Click += delegate(object e, EventArgs i)
                            {
                                txtviewLicao.Focusable = true;
                            };
                            // A long press toggles the highlight. Highlighted text turns white and
                            // its record is removed by text; otherwise it turns yellow and a
                            // record holding this day's Guid is saved.
                            txtviewLicao.LongClick += delegate(object e, global::Android.Views.View.LongClickEventArgs i)
                            {
                                if (txtviewLicao.Hint != null && txtviewLicao.Hint == "#FFFF99")
                                {
                                    txtviewLicao.SetBackgroundColor(Color.ParseColor("#FFFFFF"));
                                    txtviewLicao.Hint = "#FFFFFF";
                                    new SelectTextDatabase(Activity).Delete(item);
                                }
                                else
                                {
                                    txtviewLicao.SetBackgroundColor(Color.ParseColor("#FFFF99"));
                                    txtviewLicao.Hint = "#FFFF99";
                                    new SelectTextDatabase(Activity).SaveItem(new SelectText { GuidLicaoDia = _licaoDia.Guid, Texto = item });
                                }

                            };
                            layout_conteudo.AddView(txtviewLicao);
                        }



                    }
                    #endregion
                    #region view pergunta
                    // Questions are matched to the day by GuidLicaoDia. Their container is added
                    // only when at least one question matches, and questions with empty text are
                    // left out of it.
                    if (Licao.perguntas != null)
                    {
                        var _p = Licao.perguntas.Where(x => x.GuidLicaoDia == _licaoDia.Guid).ToList();
                        var _viewLayoutPerguntas = new LinearLayout(this.Context);
                        _viewLayoutPerguntas.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(global::Android.Widget.LinearLayout.LayoutParams.MatchParent, global::Android.Widget.LinearLayout.LayoutParams.WrapContent);
                        if (_p != null && _p.Count > 0)
                        {
                            foreach (var item in _p)
                            {
                                if (item != null && !string.IsNullOrEmpty(item.Questao))
                                {
                                    #region view questao
                                    var viewQuestao = new TextView(Activity);
                                    viewQuestao.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(global::Android.Widget.LinearLayout.LayoutParams.WrapContent, global::Android.Widget.LinearLayout.LayoutParams.WrapContent);
                                    viewQuestao.TextFormatted = Html.FromHtml(item.Questao);
                                    viewQuestao.SetTextColor(global::Android.Content.Res.ColorStateList.ValueOf(Color.Black));
                                    viewQuestao.TextSize = HomeActivity.TextSize;
                                    if (!string.IsNullOrEmpty(item.Passagem))
                                    {
                                        viewQuestao.Click += delegate(object e, EventArgs i)
                                        {
                                            var viewAux = Activity.LayoutInflater.Inflate(Resource.Layout.alert_message_ok, null);
                                            var alert = new global::Android.App.AlertDialog.Builder(Activity);
                                            var message = viewAux.FindViewById<global::Android.Widget.TextView>(Resource.Id.alert_message_text);
                                            // The passage is wrapped in a paragraph tag before it
                                            // is rendered as HTML.
                                            message.TextFormatted = Html.FromHtml("<p>" + item.Passagem + "</p>");
                                            message.TextSize = HomeActivity.TextSize;
                                            alert.SetView(viewAux);
                                            alert.SetPositiveButton("OK", delegate (object l, DialogClickEventArgs v)
                                               {
                                                   alert.Dispose();
                                               });
                                            alert.Show();
                                        };
                                    }
                                    _viewLayoutPerguntas.AddView(viewQuestao);
                                    #endregion
                                }
                            }
                            layout_conteudo.AddView(_viewLayoutPerguntas);
                        }
                    }

                    #endregion
                }
            }
        }

        /// <summary>
        /// Fires only while loading has taken longer than 10 seconds, and sets the label to the
        /// licaotab_loadfirst string.
        /// </summary>
        private void t_Elapsed(object sender, ElapsedEventArgs e)
        {
            Activity.RunOnUiThread(() =>
            {
                licaotab_titleprogress.Text = Activity.Resources.GetString(Resource.String.licaotab_loadfirst);
            });
        }
        /// <summary>
        /// Invisible keeps the panel's space in the layout, unlike Gone.
        /// </summary>
        private void Loading(bool isload)
        {
            if (isload)
                layout_licaotabprogress.Visibility = global::Android.Views.ViewStates.Visible;
            else
                layout_licaotabprogress.Visibility = global::Android.Views.ViewStates.Invisible;
        }

        /// <summary>
        /// Writes an answer on a thread-pool task and swallows any exception. Because it is async
        /// void, it cannot be awaited.
        /// </summary>
        private async void RespoderPergunta(string text, int id)
        {
            await Task.Run(() =>
            {
                try
                {
                    new PerguntaDatabase(Activity).RespoderPergunta(text, id);
                }
                catch (Exception)
                {
                }
            });
        }
    }
}
