/*
 * Adapts a list of Video items for a list view. Each row shows the item's Titulo as plain text at
 * the size in HomeActivity.TextSize.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;


namespace EscolaSabatina.Android
{
    public class VideoAdapter : BaseAdapter<Video>
    {
        public List<Video> _list { get; set; }
        public VideoAdapter(List<Video> itens)
        {
            _list = itens;
        }
        /// <summary>
        /// Reuses convertView or inflates layout_menu_list_superior, and returns the TextView
        /// itself. When that TextView is passed back as convertView, it is found again by its own
        /// id.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = _list[position];
            var txt = convertView ?? LayoutInflater.From(Application.Context).Inflate(Resource.Layout.layout_menu_list_superior, parent, false);
            var _txtTitulo = txt.FindViewById<TextView>(Resource.Id.layout_menu_txtview);
            _txtTitulo.TextSize = HomeActivity.TextSize;
            // Passing the title through Html.FromHtml and ToString drops the markup and decodes
            // entities, so "A &amp; <b>B</b>" shows as "A & B".
            _txtTitulo.Text = Html.FromHtml(item.Titulo).ToString();
            return _txtTitulo;
        }

        public override long GetItemId(int position)
        {
            return position;
        }
        public override int Count
        {
            get { return _list.Count; }
        }

        public override Video this[int position]
        {
            get { return _list[position]; }
        }
    }
}
