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
            Int();
            return _view;
        }

        private void Int()
        {
            #region declarações

            var radiodownload = _view.FindViewById<RadioButton>(Resource.Id.fragment_configuracao_rad_download);
            var radio_alertadiario = _view.FindViewById<RadioButton>(Resource.Id.fragment_configuracao_rad_alertadiario);
            var radio_fontsize = _view.FindViewById<Spinner>(Resource.Id.fragment_configuracao_rad_fontsize);
            var btn_erase = _view.FindViewById<Button>(Resource.Id.fragment_configuracao_btnerase);

            #endregion

            #region inicialização

            radiodownload.Checked = Parametro.Download(Activity);
            radiodownload.Click += Rad_download_Click;

            radio_alertadiario.Checked = Parametro.AlertaDiario(Activity);
            radio_alertadiario.Click += Rad_alertdiario_Click;

            radio_fontsize.ItemSelected += Rad_fontsize_Click;
            var adapter = new ArrayAdapter<string>(Activity, global::Android.Resource.Layout.SimpleSpinnerItem);
            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
            adapter.Add("10");
            adapter.Add("12");
            adapter.Add("14");
            adapter.Add("16");
            adapter.Add("20");
            adapter.Add("24");
            radio_fontsize.Adapter= adapter;
            switch (Parametro.FontSize(Activity))
            {
                case 10:
                    radio_fontsize.SetSelection(0);
                break;
                case 12:
                    radio_fontsize.SetSelection(1);
                break;
                case 14:
                    radio_fontsize.SetSelection(2);
                break;
                case 16:
                    radio_fontsize.SetSelection(3);
                break;
                case 20:
                    radio_fontsize.SetSelection(4);
                break;
                case 24:
                    radio_fontsize.SetSelection(5);
                break;
                default:
                break;
            }
         
            btn_erase.Click += Btn_erase_Click;
            #endregion

        }

        private void Btn_erase_Click(object sender, EventArgs e)
        {
            View localView = Activity.LayoutInflater.Inflate(Resource.Layout.MyDialogLayout, null);
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
            var ausente = localView.FindViewById<TextView>(Resource.Id.customView_text);
            ausente.Typeface=Typeface.CreateFromAsset(Activity.Assets, "Fonts/ARIAL.TTF");
            ausente.TextFormatted = Html.FromHtml(Activity.Resources.GetString(Resource.String.fragment_configuracao_btn_clear));
            ausente.SetTextColor(ColorStateList.ValueOf(Color.Black));
            ausente.TextSize = HomeActivity.TextSize;
            builder.SetView(localView);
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

        private void Rad_fontsize_Click(object sender, EventArgs e)
        {
            Spinner localSpinner = sender as Spinner;
            Parametro.FontSize(Activity, localSpinner.SelectedItem.ToString());
            HomeActivity.TextSize = int.Parse(localSpinner.SelectedItem.ToString());
        }

        private void Rad_download_Click(object sender, EventArgs e)
        {
            RadioButton localRadioButton = sender as RadioButton;
            if (localRadioButton != null)
            {                            
                localRadioButton.Checked = !Parametro.Download(Activity);
                Parametro.Download(Activity, localRadioButton.Checked);
            }
        }
        private void Rad_alertdiario_Click(object sender, EventArgs e)
        {
            RadioButton localRadioButton = sender as RadioButton;
            if (localRadioButton != null)
            {
                localRadioButton.Checked = !Parametro.AlertaDiario(Activity);
                Parametro.AlertaDiario(Activity, localRadioButton.Checked);
            }
        }
    }
}
