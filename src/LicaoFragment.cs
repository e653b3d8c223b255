/*
 * Shows one day of a lesson: its title, an optional audio player, and its content split into
 * paragraphs that the user can highlight with a long press. Below that come the day's questions,
 * each with an editable answer box. The lesson and its questions come from the static _licao and
 * _perguntas, read when the view is created. Highlights are stored per paragraph text through
 * SelectTextDatabase. Answers are saved through PerguntaDatabase on a background task whenever an
 * answer box gains or loses focus, and the audio renderer is stopped when the view is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views.Animations;
using Android.Webkit;
using Android.Widget;

using Android.Support.V4.App;
using Android.Support.V4.Widget;

using EscolaSabatina.Android;

namespace EscolaSabatina.Android
{
    public class LicaoFragment : global::Android.Support.V4.App.Fragment
    {
        private global::Android.Views.View.IOnLongClickListener clickText;
        /// <summary>
        /// Static, so every instance shares one lesson, and it must be set before the view is
        /// created because LoadLicao reads it then. If it is null, the title is empty and no audio
        /// or content is built.
        /// </summary>
        public static LicaoDia _licao { get; set; }
        /// <summary>
        /// When this is null or empty, no question views are added.
        /// </summary>
        public static List<Pergunta> _perguntas { get; set; }
        private global::Android.Views.View _view { get; set; }
        private global::Android.Widget.LinearLayout _layout_audio { get; set; }
        private global::Android.Widget.LinearLayout _layout_conteudo { get; set; }
        private global::Android.Widget.LinearLayout _layout_perguntas { get; set; }
        private global::Android.Widget.LinearLayout _layout_comentarios { get; set; }
        public global::Android.Views.View PartialSend { get; set; }
        public global::Android.Views.View PartialMessage { get; set; }
        private List<String> _conteudo { get; set; }
        private AudioViewRenderer audio { get; set; }
        private global::Android.Widget.LinearLayout _adViewContainer { get; set; }

        /// <summary>
        /// Inflates the view, fills it through LoadLicao, shows the interstitial ad and the share
        /// button, and registers the lesson for sharing. _view must be inflated before LoadLicao
        /// runs, because LoadLicao looks up its child views there.
        /// </summary>
        public override global::Android.Views.View OnCreateView(
            global::Android.Views.LayoutInflater inflater,
            global::Android.Views.ViewGroup container,
            global::Android.OS.Bundle savedInstanceState)
        {
            HasOptionsMenu = true;
            _view = inflater.Inflate(Resource.Layout.tab_licao, null);
            HomeActivity._adsInterstitial.Show();
            LoadLicao();

            HomeActivity.btn_share.Visibility = global::Android.Views.ViewStates.Visible;
            HomeActivity.SharedLicao(_licao);

            // Both chat layouts are inflated without a parent and never added to this fragment's
            // view. They are reachable only through these two properties.
            PartialSend = LayoutInflater.Inflate(Resource.Layout.chat_send, null);
            PartialMessage = LayoutInflater.Inflate(Resource.Layout.chat_message, null);
            _adViewContainer = _view.FindViewById<LinearLayout>(Resource.Id.layout_adMob);
            
            if (_adViewContainer != null)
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
        /// Builds the child views in order: title, audio, paragraphs, then questions.
        /// </summary>
        private void LoadLicao()
        {
            var titulo = _view.FindViewById<global::Android.Widget.TextView>(Resource.Id.licaotab_title);
            titulo.Text = _licao?.Titulo;

            _layout_audio = _view.FindViewById<global::Android.Widget.LinearLayout>(Resource.Id.layout_audio);
            // The audio renderer is created only when the lesson has an audio source. It is kept
            // in audio so OnDestroyView can stop it.
            if (!string.IsNullOrEmpty(_licao?.Audio))
            {
                audio = new AudioViewRenderer(Activity) { FileSource = _licao.Audio };
                audio.OnElementChanged(_layout_audio);
            }
            _layout_conteudo = _view.FindViewById<global::Android.Widget.LinearLayout>(Resource.Id.layout_conteudo);
            if (_licao != null && !string.IsNullOrEmpty(_licao.Content))
            {
                // Splitting on "<p>" drops the tag and any empty pieces, and the tag is then put
                // back so each paragraph renders on its own. For example, "<p>A<p>B" gives "<p>A"
                // and "<p>B", and "X<p>A" gives "<p>X" and "<p>A".
                _conteudo = _licao.Content.Split(new string[] { "<p>" }, StringSplitOptions.RemoveEmptyEntries).Select(l => "<p>" + l).ToList();
                foreach (var item in _conteudo)
                {
                   
                    var conteudo = new TextView(Activity);
                    conteudo.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(global::Android.Widget.LinearLayout.LayoutParams.WrapContent, global::Android.Widget.LinearLayout.LayoutParams.WrapContent);
                    conteudo.TextSize = HomeActivity.TextSize;
                    // The highlight state is looked up by the paragraph's own text, so paragraphs
                    // with identical text share one state.
                    var select = new SelectTextDatabase(Activity).IsSelect(item);
                    if (select)
                    {
                        conteudo.SetBackgroundColor(Color.ParseColor("#FFFF99"));
                        // Hint doubles as the highlight flag: "#FFFF99" means highlighted, and the
                        // long-press handler reads it back. An unhighlighted paragraph starts with
                        // no hint.
                        conteudo.Hint = "#FFFF99";
                    }
                    else
                    {
                        conteudo.SetBackgroundColor(Color.ParseColor("#FFFFFF"));
                    }
                    conteudo.SetTextColor(global::Android.Content.Res.ColorStateList.ValueOf(Color.Black));
                    conteudo.TextFormatted = Html.FromHtml(item);
                    conteudo.Click += delegate(object e, EventArgs i)
                    {
                    };
                    // A long press toggles the highlight. A highlighted paragraph turns white and
                    // its record is deleted by text; any other paragraph turns yellow and a record
                    // holding the lesson Guid and the text is saved. These database calls run on
                    // the UI thread.
                    conteudo.LongClick += delegate(object e, global::Android.Views.View.LongClickEventArgs i)
                    {
                        if (conteudo.Hint != null && conteudo.Hint == "#FFFF99")
                        {
                            conteudo.SetBackgroundColor(Color.ParseColor("#FFFFFF"));
                            conteudo.Hint = "#FFFFFF";
                            new SelectTextDatabase(Activity).Delete(item);
                        }
                        else
                        {
                            conteudo.SetBackgroundColor(Color.ParseColor("#FFFF99"));
                            conteudo.Hint = "#FFFF99";
                            new SelectTextDatabase(Activity).SaveItem(new SelectText { GuidLicaoDia = _licao.Guid, Texto = item });
                           
                        }



                    };

                    _layout_conteudo.AddView(conteudo);
                }
            }

            _layout_perguntas = _view.FindViewById<global::Android.Widget.LinearLayout>(Resource.Id.layout_perguntas);
            if (_perguntas != null && _perguntas.Count > 0)
            {
                foreach (var item in _perguntas)
                {
                    // Null questions and questions with empty text are skipped, along with their
                    // answer boxes.
                    if (item != null && !string.IsNullOrEmpty(item.Questao))
                    {
                        #region view questao
                        var viewQuestao = Activity.LayoutInflater.Inflate(Resource.Layout.layout_questao, null);
                        var textQuestao = viewQuestao.FindViewById<global::Android.Widget.TextView>(Resource.Id.layout_questao);
                        textQuestao.TextFormatted = Html.FromHtml(item.Questao);
                        textQuestao.TextSize = HomeActivity.TextSize;
                        // Only questions that have a passage get a click handler. It shows the
                        // passage as HTML in a dialog whose OK button disposes the builder.
                        if (!string.IsNullOrEmpty(item.Passagem))
                        {
                            textQuestao.Click += delegate(object e, EventArgs i)
                            {
                                var viewAux = Activity.LayoutInflater.Inflate(Resource.Layout.alert_message_ok, null);
                                var alert = new global::Android.Support.V7.App.AlertDialog.Builder(Activity);
                                var message = viewAux.FindViewById<global::Android.Widget.TextView>(Resource.Id.alert_message_text);
                                message.TextFormatted = Html.FromHtml(item.Passagem);
                                message.TextSize = HomeActivity.TextSize;
                                alert.SetView(viewAux);
                                alert.SetPositiveButton("OK", delegate (object l, DialogClickEventArgs t)
                                   {
                                       alert.Dispose();
                                   });
                                alert.Show();
                            };
                        }
                        _layout_perguntas.AddView(textQuestao);
                        #endregion
                        #region view resposta
                        // The answer box is three lines tall, full width, and prefilled with the
                        // stored answer.
                        var resposta = new EditText(Activity);
                        resposta.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(global::Android.Widget.LinearLayout.LayoutParams.MatchParent, global::Android.Widget.LinearLayout.LayoutParams.WrapContent);
                        resposta.Gravity = global::Android.Views.GravityFlags.Top | global::Android.Views.GravityFlags.Left;
                        resposta.TextSize = HomeActivity.TextSize;
                        resposta.Text = item.Resposta;
                        resposta.SetLines(3);
                        // FocusChange fires both when focus arrives and when it leaves, so the
                        // current text is saved on every change, not only after an edit. The
                        // captured item supplies the question ID.
                        resposta.FocusChange += delegate(object s, global::Android.Views.View.FocusChangeEventArgs e)
                        {
                            if (s is EditText)
                            {
                                var text = (s as EditText).Text;
                                RespoderPergunta(text, item.ID);
                            }
                        };
                        _layout_perguntas.AddView(resposta);
                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Saves the answer on a thread-pool task and swallows any exception from PerguntaDatabase,
        /// so the caller never sees an error. Because it is async void, it cannot be awaited.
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
        /// <summary>
        /// Stops playback before the base class tears the view down. audio stays null when the
        /// lesson had no audio.
        /// </summary>
        public override void OnDestroyView()
        {
            if (audio != null)
            {
                audio.OnStop();
            }
            base.OnDestroyView();
        }
    }
}
