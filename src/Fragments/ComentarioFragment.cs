/*
 * Comment screen for the lesson held in HomeFragment.Licao. When the view is created, the send
 * controls stay hidden while GetUser looks for a stored user. If one exists, the controls are
 * shown and the lesson's messages load; if not, a dialog collects a name and email, stores a new
 * user and then loads the messages. Sending checks the text for banned words, posts it through
 * RestService, and appends it locally only when the server reports success. A long press lets the
 * moderator account delete a message. User is static, so every instance shares it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Content.Res;
using Android.Util;
using Com.Cengalabs.Flatui.Views;
using Android.Content;

namespace EscolaSabatina.Android
{
    public class ComentarioFragment : Fragment
    {
        View _view { get; set; }
        FlatButton button_send { get; set; }
        FlatEditText OutText { get; set; }
        public ListView In { get; set; }
        
        /// <summary>
        /// Holds the messages shown in the list. Row positions from the ListView index into it. It
        /// stays null until LoadCommentario or Display assigns it.
        /// </summary>
        public List<Message> Listamensagens { get; set; }

        /// <summary>
        /// Static, so it stays set across fragment instances once GetUser has found or created a
        /// user.
        /// </summary>
        public static GoogleInfo User { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.HasOptionsMenu = true;
            _view = inflater.Inflate(Resource.Layout.Comentario, null);
            In = _view.FindViewById<ListView>(Resource.Id.listViewComentarios);
            In.ItemClick += In_ItemClick;
            In.ItemLongClick += In_ItemLongClick;
            button_send = _view.FindViewById<FlatButton>(Resource.Id.buttonSend);
            button_send.Click += Button_send_Click;
            OutText = _view.FindViewById<FlatEditText>(Resource.Id.textMessage);
            // The controls stay hidden until GetUser finds or creates a user, because sending
            // needs User.
            button_send.Visibility = ViewStates.Invisible;
            OutText.Visibility = ViewStates.Invisible;
            GetUser();
            return _view;
        }

        private void In_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            // Deletion is offered only when the stored user's email equals one fixed moderator
            // address and also equals the email that EsAuth reports.
            if (User != null && User.email == "moderador@portal.example" && User.email == EsAuth.GetEmail())
            {
                View row = Activity.LayoutInflater.Inflate(Resource.Layout.RowRadioAction, null);
                AlertDialog.Builder builder1 = new AlertDialog.Builder(Activity);
                TextView txtName = row.FindViewById<TextView>(Resource.Id.txtRadio);
                txtName.Text = "Excluir messagem";
                txtName.SetTextColor(ColorStateList.ValueOf(Color.Black));
                txtName.TextSize = HomeActivity.TextSize;
                builder1.SetView(row);
                builder1.SetPositiveButton("OK", (s, i) =>
                {
                    try
                    {
                        // e.Position is used as an index into Listamensagens, so the list must
                        // match what the adapter shows. An exception from a wrong index or from
                        // the request is ignored.
                        Message msg = Listamensagens[e.Position];
                        new RestService(Activity).RemoveMessagem(msg.Guid);
                    }
                    catch (Exception ex) { }
                    builder1.Dispose();
                });
                builder1.SetNegativeButton("Cancelar", (x, i) =>
                {
                    builder1.Dispose();
                });
                builder1.Show();
            }
        }

        private void In_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
        }

        private async void Button_send_Click(object sender, EventArgs e)
        {
            // Empty text does nothing. Text with banned words gets a warning dialog and is not
            // sent.
            if (!String.IsNullOrEmpty(OutText.Text))
            {
                if (Util.IsPalavao(OutText.Text))
                {
                    var dialog = new AlertDialog.Builder(Activity);
                    dialog.SetTitle("Comentario");
                    dialog.SetMessage("Existem palavraas sensuradas no seu comentario favor remover-las.");
                    dialog.Show();
                    return;
                }
                // The message carries the user's token, not the email, as GuidUser. GetAsync sends
                // DateTime values as yyyy-MM-dd, so the time of day in Data does not reach the
                // server.
                Message msg = new Message()
                {
                    Text = OutText.Text,
                    Data = DateTime.Now,
                    GuidLicao = HomeFragment.Licao.licao.Guid,
                    GuidUser = User.token,
                    Guid = System.Guid.NewGuid().ToString(),
                    Nome = User.name
                };
                var response = await new RestService(Activity).AddMesage(msg);
                // A null response means the request failed or threw inside GetAsync. A false
                // result means the server refused the message. Both show the same retry dialog.
                if (response == null || !response.result)
                {
                    var aviso = new AlertDialog.Builder(Activity);
                    aviso.SetTitle("Comentario");
                    aviso.SetMessage("Não foi possível enviar o comentario, tente novamente.");
                    aviso.Show();
                    return;
                }
                // On success the message is appended locally instead of reloading the list from
                // the server.
                Display(msg);
                
            }
        }

        private void GetUser()
        {
            // Only the first stored record is used, even if the database holds several.
            var list = new GoogleInfoDatabase(Activity).List();
            if (list != null && list.Count() > 0)
            {
                User = list.FirstOrDefault();
                button_send.Visibility = ViewStates.Visible;
                OutText.Visibility = ViewStates.Visible;
                LoadCommentario();
                return;
            }
            
            var email = EsAuth.GetEmail();
            View row = Activity.LayoutInflater.Inflate(Resource.Layout.CreateAccount, null);
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
            builder.SetIcon(Resource.Drawable.pins100);
            builder.SetTitle("Criar Conta");
            TextView txtEmail = row.FindViewById<TextView>(Resource.Id.txtEmail);
            txtEmail.Hint = "Email";
            txtEmail.InputType = InputTypes.TextVariationEmailAddress;
            // An email known from EsAuth fills the field and locks it, so the new account uses
            // that address.
            if (!String.IsNullOrEmpty(email))
            {
                txtEmail.Text = email;
                txtEmail.Enabled = false;
            }
            TextView txtNome = row.FindViewById<TextView>(Resource.Id.txtNome);
            txtNome.Hint = "Nome";
            builder.SetView(row);
            builder.SetPositiveButton("OK", (e, i) =>
            {
                if (!String.IsNullOrEmpty(txtNome.Text) && !String.IsNullOrEmpty(txtEmail.Text))
                {
                    try
                    {
                        // The 16 MD5 bytes of the email become 32 lowercase hex characters through
                        // "x2"; for example, byte 0x0A gives "0a". That hex string forms a
                        // Gravatar avatar URL, and the token is a fresh GUID.
                        var md5=System.Security.Cryptography.MD5.Create();
                        byte[] hash=md5.ComputeHash(Encoding.UTF8.GetBytes(txtEmail.Text));
                        var sb = new StringBuilder();
                        for (int signo = 0; signo < hash.Length; signo++)
                            sb.Append(hash[signo].ToString("x2"));
                        User = new GoogleInfo() { name = txtNome.Text, email = txtEmail.Text,token=System.Guid.NewGuid().ToString() };
                        User.picture = "http://www.gravatar.com/avatar/" + sb.ToString() + ".jpg";
                        new GoogleInfoDatabase(Activity).Insert(User);
                        LoadCommentario();
                    }
                    catch (Exception ex)
                    {
                        Log.Error("ERRO", ex.Message);
                    }
                    
                    // This runs after the catch block, so the controls are shown even when the
                    // insert or the load failed.
                    button_send.Visibility = ViewStates.Visible;
                    OutText.Visibility = ViewStates.Visible;
                    builder.Dispose();
                }
                else
                {
                    // By the time this error dialog shows, the account dialog has already closed.
                    // GetUser runs only from OnCreateView, so the screen must be opened again to
                    // retry.
                    View rw = Activity.LayoutInflater.Inflate(Resource.Layout.RowRadioAction, null);
                    AlertDialog.Builder builder1 = new AlertDialog.Builder(Activity);
                    TextView txtName = rw.FindViewById<TextView>(Resource.Id.txtRadio);
                    txtName.Text = "Nome e Email devem ser informados.";
                    txtName.SetTextColor(ColorStateList.ValueOf(Color.Black));
                    txtName.TextSize = HomeActivity.TextSize;
                    builder1.SetView(rw);
                    builder1.SetPositiveButton("OK", (x, id) =>
                    {
                        builder1.Dispose();
                    });
                    builder1.Show();
                }
            });
            builder.Show();
        }

        /// <summary>
        /// Fetches messages on a background thread, then sets the adapter after the await on the
        /// calling context. If the fetch throws, Listamensagens keeps its previous value, possibly
        /// null, and the adapter is built from that.
        /// </summary>
        private async void LoadCommentario()
        {
            await Task.Run(() =>
                {
                    try
                    {
                        Listamensagens = new RestService(Activity).GetMessage(HomeFragment.Licao.licao.Guid, 0);
                    }
                    catch (Exception ex) { }
                });
            ChatAdpater adapter = new ChatAdpater(Activity, Listamensagens);
            In.Adapter = adapter;
        }

        /// <summary>
        /// Creates the list if it is still null, appends the message, and replaces the adapter with
        /// a new one over the same list.
        /// </summary>
        public void Display(Message msg)
        {
            if (Listamensagens == null)
            {
                Listamensagens = new List<Message>();
            }
            Listamensagens.Add(msg);
            ChatAdpater adapter = new ChatAdpater(Activity, Listamensagens);
            In.Adapter = adapter;
        }
    }
}
