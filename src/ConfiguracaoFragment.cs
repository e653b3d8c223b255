/*
 * Settings screen for stored preferences. Init loads the values from Parametro into two radio
 * buttons and a font-size spinner, then attaches handlers that write each change back through
 * Parametro. A font-size change also sets HomeActivity.TextSize, which HomeFragment and the erase
 * dialog read for their text views. The erase button opens a confirmation dialog; on yes, all rows
 * are deleted from five local databases.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Text;
using Android.Content.Res;
using Java.Lang;
using Fragment = Android.Support.V4.App.Fragment;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace EscolaSabatina.Android
{
    public class ConfiguracaoFragment : Fragment
    {
        private View _view { get; set; }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.HasOptionsMenu = true;
            _view = inflater.Inflate(Resource.Layout.FragmentConfiguracao, null);
            Init();
            return _view;
        }

        /// <summary>
        /// Looks up views in _view, so it must run after the layout is inflated in OnCreateView.
        /// </summary>
        private void Init()
        {
            #region declarações

            var radiodownload = _view.FindViewById<RadioButton>(Resource.Id.fragment_configuracao_rad_download);
            var radio_alertadiario = _view.FindViewById<RadioButton>(Resource.Id.fragment_configuracao_rad_alertadiario);
            var spinner_fontsize = _view.FindViewById<Spinner>(Resource.Id.fragment_configuracao_rad_fontsize);
            var btn_erase = _view.FindViewById<Button>(Resource.Id.fragment_configuracao_btnerase);

            #endregion

            #region inicialização

            // Checked is set before the Click handler is attached; setting Checked in code does
            // not raise Click.
            radiodownload.Checked = Parametro.Download(Activity);
            radiodownload.Click += Rad_download_Click;

            radio_alertadiario.Checked = Parametro.AlertaDiario(Activity);
            radio_alertadiario.Click += Rad_alertdiario_Click;

            // Every selection runs this handler, including the SetSelection below. The stored size
            // is then written back as text and parsed into HomeActivity.TextSize.
            spinner_fontsize.ItemSelected += Spinner_fontsize_ItemSelected;
            var adapter = new ArrayAdapter<string>(Activity, global::Android.Resource.Layout.SimpleSpinnerItem);
            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
            // The order of these entries must match the switch below, which maps a stored size to
            // a position; for example, a stored 16 selects index 3.
            adapter.Add("10");
            adapter.Add("12");
            adapter.Add("14");
            adapter.Add("16");
            adapter.Add("20");
            adapter.Add("24");
            spinner_fontsize.Adapter= adapter;
            switch (Parametro.FontSize(Activity))
            {
                case 10:
                    spinner_fontsize.SetSelection(0);
                break;
                case 12:
                    spinner_fontsize.SetSelection(1);
                break;
                case 14:
                    spinner_fontsize.SetSelection(2);
                break;
                case 16:
                    spinner_fontsize.SetSelection(3);
                break;
                case 20:
                    spinner_fontsize.SetSelection(4);
                break;
                case 24:
                    spinner_fontsize.SetSelection(5);
                break;
                // A stored size not in the list leaves the spinner at its default position.
                default:
                break;
            }
         
            btn_erase.Click += Btn_erase_Click;
            #endregion

        }

        private void Btn_erase_Click(object sender, EventArgs e)
        {
            View dialogView = Activity.LayoutInflater.Inflate(Resource.Layout.MyDialogLayout, null);
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
            var ausente = dialogView.FindViewById<TextView>(Resource.Id.customView_text);
            // The message comes from an HTML resource string, shown in black with the Arial asset
            // font and the shared text size.
            ausente.Typeface=Typeface.CreateFromAsset(Activity.Assets, "Fonts/ARIAL.TTF");
            ausente.TextFormatted = Html.FromHtml(Activity.Resources.GetString(Resource.String.fragment_configuracao_btn_clear));
            ausente.SetTextColor(ColorStateList.ValueOf(Color.Black));
            ausente.TextSize = HomeActivity.TextSize;
            builder.SetView(dialogView);
            // On yes, the five DeleteAll calls run one after another on the UI thread. The builder
            // is then disposed, which releases its Java peer; the dialog is already showing.
            builder.SetPositiveButton(Activity.Resources.GetString(Resource.String.applicationMSGsimnao), (s, i) =>
            {
                new SelectTextDatabase(Activity).DeleteAll();
                new PerguntaDatabase(Activity).DeleteAll();
                new LicaoDiaDatabase(Activity).DeleteAll();
                new LicaoDatabase(Activity).DeleteAll();
                new TrimestreDatabase(Activity).DeleteAll();
                builder.Dispose();
            });
            builder.SetNegativeButton(Activity.Resources.GetString(Resource.String.applicationMSGnao), (t, i) =>
            {
                builder.Dispose();
            });
            builder.Show();
        }

        private void Spinner_fontsize_ItemSelected(object sender, EventArgs e)
        {
            // SelectedItem is one of the strings added in Init, such as "14". It is stored as
            // given and parsed with int.Parse, so every entry must be an integer.
            Spinner spinner = sender as Spinner;
            Parametro.FontSize(Activity, spinner.SelectedItem.ToString());
            HomeActivity.TextSize = int.Parse(spinner.SelectedItem.ToString());
        }

        private void Rad_download_Click(object sender, EventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            if (radioButton != null)
            {                            
                // The new state comes from the stored flag, not from the button's own state. A
                // click on a checked RadioButton leaves it checked, so inverting the stored value
                // is what lets the same button switch the option off. Example: stored true, click,
                // Checked becomes false, false is saved.
                radioButton.Checked = !Parametro.Download(Activity);
                Parametro.Download(Activity, radioButton.Checked);
            }
        }
        private void Rad_alertdiario_Click(object sender, EventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            if (radioButton != null)
            {
                // Same toggle as the download option, applied to the daily alert flag.
                radioButton.Checked = !Parametro.AlertaDiario(Activity);
                Parametro.AlertaDiario(Activity, radioButton.Checked);
            }
        }
    }
}
