/*
 * Two list adapters put lessons and lesson days into a list view. Each fills the same ListTitle
 * row layout and takes its text size from HomeActivity.TextSize. Both use the row position as the
 * item id and read their public _list directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Widget;

namespace EscolaSabatina.Android
{
    public class LicaoAdapter : BaseAdapter<Licao>
    {
        private readonly Context _context;
        public List<Licao> _list { get; set; }

        public LicaoAdapter(Context context, List<Licao> itens)
        {
            _context = context;
            _list = itens;
        }

        public override global::Android.Views.View GetView(int position, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent)
        {
            var item = _list[position];
            // Reuses the recycled row when the list passes one; otherwise inflates ListTitle
            // without attaching it to parent, so the list view can attach it.
            var view = convertView ?? global::Android.Views.LayoutInflater.From(_context).Inflate(Resource.Layout.ListTitle, parent, false);
            var T1 = view.FindViewById<TextView>(Resource.Id.lblTitle);
            T1.TextSize = HomeActivity.TextSize;

            // Joins the first two hyphen-separated pieces, dropping the hyphen: "Lição 1 -
            // Criação" becomes "Lição 1  Criação", and "A-B-C" becomes "AB", so text after a
            // second hyphen is lost.
            var splitTitle = item.Title.Split(new[] { '-' });
            if (splitTitle.Count() > 1)
            {
                T1.Text = $"{splitTitle[0]}{splitTitle[1]}";
            }
            else
            {
                T1.Text = item.Title;
            }

            // Returns the label found in the row, not the inflated row; the list treats it as the
            // row and may pass it back later as convertView.
            return T1;
        }

        public override long GetItemId(int position)
        {
            // The id is just the position, so it changes whenever items are inserted or removed
            // before it.
            return position;
        }
        public override int Count
        {
            get { return _list.Count; }
        }
        public override Licao this[int position]
        {
            get { return _list[position]; }
        }
    }
    public class LicaoDiaAdapter : BaseAdapter<LicaoDia>
    {
        private readonly Context _context;
        public List<LicaoDia> _list { get; set; }

        public LicaoDiaAdapter(Context context, List<LicaoDia> itens)
        {
            _context = context;
            _list = itens;
        }

        public override global::Android.Views.View GetView(int position, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent)
        {
            var item = _list[position];
            var view = convertView ?? global::Android.Views.LayoutInflater.From(_context).Inflate(Resource.Layout.ListTitle, parent, false);
            var T1 = view.FindViewById<TextView>(Resource.Id.lblTitle);
            T1.TextSize = HomeActivity.TextSize;
            // Unlike LicaoAdapter, the title is shown as stored, with no hyphen handling.
            T1.Text = item.Titulo;

            return T1;
        }
        private global::Android.Content.Intent intent { get; set; }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return _list.Count; }
        }
        public override LicaoDia this[int position]
        {
            get { return _list[position]; }
        }
    }

}
