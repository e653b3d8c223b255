/*
 * Backs an expandable list of podcasts. Each group row shows a podcast's title, or its description
 * when the title is empty, along with its cover image, and each child row shows one episode's date
 * and title. Cover images come from a byte cache kept by Parametro.ImageParametro. On a cache miss
 * a background download fills the cache, so the image appears only when the group row is drawn
 * again. Ids are positions, and group and child objects are not exposed.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;



namespace EscolaSabatina.Android
{
    public class ExpandableListAdapter : BaseExpandableListAdapter
    {
        private readonly Activity Context;
        private int lastExpandedPosition = -1;

        public System.Collections.Generic.List<PodCast> ListaItem { get; set; }
        public ExpandableListAdapter(Activity newContext, System.Collections.Generic.List<PodCast> newList)
        {
            Context = newContext;
            ListaItem = newList;
        }
        /// <summary>
        /// Reuses convertView when one is given. Any exception, such as an out-of-range position,
        /// is swallowed, and the view is returned filled only as far as it got.
        /// </summary>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View view = convertView;
            try
            {
                if (view == null)
                {
                    view = Context.LayoutInflater.Inflate(Resource.Layout.layout_podcast_list_view_group, null);
                }
                var ret = view.FindViewById<global::Android.Widget.TextView>(Resource.Id.textView_podcast_name);
                ret.TextSize = HomeActivity.TextSize;
                ret.Text = !string.IsNullOrEmpty(ListaItem[groupPosition].Title) ? ListaItem[groupPosition].Title : ListaItem[groupPosition].Description;

                var image = view.FindViewById<global::Android.Widget.ImageView>(Resource.Id.image_podcast);
                image.SetScaleType(global::Android.Widget.ImageView.ScaleType.CenterCrop);
                // On a cache miss this is null, which leaves the image view empty for now.
                var imageBitmap = GetImageBitmapFromUrl(ListaItem[groupPosition].ImageUrl);
                image.SetImageBitmap(imageBitmap);
            }
            catch (Exception)
            {
            }
            return view;
        }
        /// <summary>
        /// A childPosition beyond the episode list leaves a reused view's old text untouched.
        /// Exceptions are swallowed as in GetGroupView.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View view = convertView;
            try
            {
                if (view == null)
                {
                    view = Context.LayoutInflater.Inflate(Resource.Layout.layout_podcast_list_view_item, null);
                }
                if (ListaItem[groupPosition].Episodes.Count > childPosition)
                {
                    var item = ListaItem[groupPosition].Episodes[childPosition];
                    var ret = view.FindViewById<global::Android.Widget.TextView>(Resource.Id.textView_podcast);
                    ret.TextSize = HomeActivity.TextSize;
                    // The "ddd - dd/MM - " pattern gives the culture's short day name, then the
                    // day and month, for example "Tue - 05/03 - " placed before the title.
                    ret.Text = item.PublicationDate.ToString("ddd - dd/MM - ") + item.Title;
                }

            }
            catch (Exception)
            {
            }
            return view;
        }
        public override int GetChildrenCount(int groupPosition)
        {
            return ListaItem[groupPosition].Episodes.Count();
        }

        public override int GroupCount
        {
            get { return ListaItem.Count; }
        }



        /// <summary>
        /// Returns a decoded bitmap only when the cache already holds non-empty bytes for the url.
        /// Otherwise it returns null at once and downloads on a thread-pool task, which hands the
        /// bytes to ImageParametro with the url so they are stored. The task is not awaited, so its
        /// exceptions never reach this method.
        /// </summary>
        private Bitmap GetImageBitmapFromUrl(string url)
        {
            Bitmap imageBitmap = null;
            byte[] image = Parametro.ImageParametro(url, null);
            if (image == null || image.Length == 0)
            {
                Task.Factory.StartNew(() =>
                {
                    using (var webClient = new WebClient())
                    {
                        var imageBytes = webClient.DownloadData(url);

                        Parametro.ImageParametro(url, imageBytes);
                    }
                }, System.Threading.CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
            }
            else
            {
                imageBitmap = BitmapFactory.DecodeByteArray(image, 0, image.Length);
            }
            return imageBitmap;
        }

        #region interface methods
        /// <summary>
        /// GetChild and GetGroup return null, so callers must read podcasts and episodes from
        /// ListaItem directly.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        /// <summary>
        /// Child and group ids are their positions, which HasStableIds reports as stable.
        /// </summary>
        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        public override bool HasStableIds
        {
            get { return true; }
        }
        #endregion

    }
}
