/*
 * Adapts a list of chat messages for a list view and draws each row with one of two layouts.
 * Messages whose GuidUser equals the signed-in user's token from ComentarioFragment.User use
 * chat_send, and all others use chat_message. Both the message text and the name-and-date header
 * are rendered as HTML.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Content;


using Android.Text;

namespace EscolaSabatina.Android
{
    public class ChatAdpater : BaseAdapter<Message>
    {
        List<Message> Lista { get; set; }
        private Activity _activity { get; set; }
        /// <summary>
        /// A null list is replaced by an empty one, so Count, the indexer and GetView never
        /// dereference null.
        /// </summary>
        public ChatAdpater(Activity activity, List<Message> list)
        {
            _activity = activity;
            Lista = list != null ? list : new List<Message>();
        }
        public override int Count
        {
            get { return Lista.Count; }
        }

        public override Message this[int position]
        {
            get { return Lista[position]; }
        }

        /// <summary>
        /// convertView is ignored and a new row is inflated on every call, so a recycled row built
        /// from the other layout is never filled through the wrong view ids. The header is the
        /// name, then " - ", then the date in the current culture's long date form.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view;
            string html = Lista[position].Text;
            // With no signed-in user, every message takes the received-message layout.
            if (ComentarioFragment.User != null && ComentarioFragment.User.token == Lista[position].GuidUser)
            { 
                view = _activity.LayoutInflater.Inflate(Resource.Layout.chat_send, parent, false);
                view.FindViewById<TextView>(Resource.Id.chatsend_message).TextFormatted = Html.FromHtml(html);
                view.FindViewById<TextView>(Resource.Id.chatsend_user).TextFormatted = Html.FromHtml(Lista[position].Nome + " - " + Lista[position].Data.ToLongDateString());
            }
            else
            {
                view = _activity.LayoutInflater.Inflate(Resource.Layout.chat_message, parent, false);
                view.FindViewById<TextView>(Resource.Id.chatmessage_user).TextFormatted = Html.FromHtml(Lista[position].Nome + " - " + Lista[position].Data.ToLongDateString());
                view.FindViewById<TextView>(Resource.Id.chatmessage_message).TextFormatted = Html.FromHtml(html);
            }

            return view; 
        }

        /// <summary>
        /// Item ids are simply positions.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
    }
}
