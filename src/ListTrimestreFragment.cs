/*
 * Shows the lessons of a quarter from the current year and lets the user switch quarters. Init
 * runs on a worker task. It resolves the quarter list and the selected quarter from the local
 * database or the REST service, fills the spinner, and takes lessons from the database, or from
 * REST when REST offers more. It then hands them to LoadLicoes, which binds them or offers a retry
 * popup. The IsLoad flag, set only in Load, blocks spinner reloads during a load and steers the
 * timer, which forces LoadLicoes if a load runs too long.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Java.Lang;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace EscolaSabatina.Android
{
	public class ListTrimestreFragment : Fragment
	{
		View _view { set; get; }
		List<Licao> _listLicao { set; get; }
		List<Trimestre> _listTrimestre { set; get; }
		Trimestre _trimestre { set; get; }
		LicaoAdapter _listviewAdapter { set; get; }
		ListView _listView { set; get; }
		static public LicaoSemanaResult Licao { set; get; }

		LinearLayout _layout_progress { set; get; }
		LinearLayout _layout_licao_content { set; get; }
		TextView _nome_progress { set; get; }
		Timer t { set; get; }
		bool IsLoad { set; get; }
		bool OpenPopup { set; get; }
		public Spinner spinner_trimestre { get; private set; }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			HasOptionsMenu = true;
			_view = inflater.Inflate(Resource.Layout.ListTrimestre, null);

			//Iniciar view
			spinner_trimestre = _view.FindViewById<Spinner>(Resource.Id.spinner_trimestre);
			spinner_trimestre.ItemSelected += Spinner_trimestre_ItemSelected;
			var layout_trimestre = _view.FindViewById<LinearLayout>(Resource.Id.layout_trimestre);
            _layout_licao_content = _view.FindViewById<LinearLayout>(Resource.Id.layout_licao_content);
            _layout_progress = _view.FindViewById<LinearLayout>(Resource.Id.layout_licao_progress);
            _nome_progress = _view.FindViewById<TextView>(Resource.Id.nome_progress);

            _listView = _view.FindViewById<ListView>(Resource.Id.listlicao_licao);
            _listView.ItemClick += _listView_Click;

            //TimerStart
            t = new Timer();
            // The first tick comes after 20 000 ms, and t_Elapsed shortens later waits to 5 000
            // ms.
            t.Interval = 20000;
            t.Elapsed += t_Elapsed;
            Init();

			return _view;
		}

		public override void OnDestroyView()
		{
			t.Stop();
			base.OnDestroyView();
		}

		private void Spinner_trimestre_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			// Selections that arrive while IsLoad is true are ignored, so they cannot start a
			// second overlapping Init.
			if (!IsLoad)
			{
				// The position matches _listTrimestre because LoadTimestre rebuilt that field as
				// exactly the list of spinner titles.
				_trimestre = _listTrimestre[e.Position];
				Init();
			}
		}

		void Init()
		{
			Load(true);
			System.Threading.Tasks.Task.Factory.StartNew(() =>
			 {
				 t.Start();
                 Activity.RunOnUiThread(() => { _nome_progress.Text = Resources.GetString(Resource.String.carregandolicoes); });

                 _listTrimestre = _listTrimestre == null ? new TrimestreDatabase(Activity).List() : _listTrimestre;
				 // When no quarter is selected yet, the last quarter stored locally is used.
				 _trimestre = _trimestre == null ? new TrimestreDatabase(Activity).GetLast() : _trimestre;

				 if (_trimestre == null)
				 {
                     Activity.RunOnUiThread(() => { _nome_progress.Text = Resources.GetString(Resource.String.atualizandotrimestre); });
                     var x = new RestService(Activity).GetTrimestres();
					 if (x != null && x.result)
					 {
						 _listTrimestre = x.data;
						 // Without local data, the REST list is kept and the highest-numbered
						 // quarter of the current year is chosen. For numbers "1", "2" and "3",
						 // quarter "3" is picked.
						 var trimestresAno = x.data.Where(x1 => x1.Ano == DateTime.Today.Year.ToString()).ToList();
						 _trimestre = trimestresAno.Where(x1 => x1.Numero == trimestresAno.Select(y => y.Numero).Max()).FirstOrDefault();
					 }
				 }

				 LoadTimestre();

				 // This call runs even when _trimestre is null, in which case a null Guid is
				 // passed.
				 _listLicao = new LicaoDatabase(Activity).GetTrimestre(_trimestre?.Guid);

                 Activity.RunOnUiThread(() => { _nome_progress.Text = Resources.GetString(Resource.String.atualizandolicoes); });
                 var lic = _trimestre != null ? new RestService(Activity).GetLicoes(_trimestre.Guid) : null;
				 if (lic != null && lic.data != null)
				 {
					 // REST replaces the stored lessons only when it returns more items, counted
					 // before the Type filter. For example, 10 stored against 14 returned, of
					 // which 13 have Type "3", yields those 13. If none have Type "3", the stored
					 // list stays.
					 if (_listLicao == null || lic.data.Count() > _listLicao.Count())
					 {
						 lic.data = lic.data.Where(x => x.Type == "3").ToArray();
						 if (lic.data.Count() > 0)
						 {
							 _listLicao = new List<Licao>(lic.data);
						 }
					 }
				 }
				 LoadLicoes();
			 }, System.Threading.CancellationToken.None, System.Threading.Tasks.TaskCreationOptions.DenyChildAttach, System.Threading.Tasks.TaskScheduler.Default);
		}

		void LoadTimestre()
		{
			Activity.RunOnUiThread(() =>
			{
				if (this.spinner_trimestre.Adapter == null || this.spinner_trimestre.Adapter.Count <= 0)
				{
					if (_listTrimestre != null && _listTrimestre.Count() > 0)
					{
						var adapter = new ArrayAdapter<string>(Activity, Resource.Layout.SimpleSpinnerItem);
						adapter.SetDropDownViewResource(Resource.Layout.support_simple_spinner_dropdown_item);
						// Only quarters whose Ano equals the current year are kept. The filtered,
						// title-descending list replaces the field so that spinner positions index
						// it.
						_listTrimestre = _listTrimestre.Where(x => x.Ano == DateTime.Today.Year.ToString()).OrderByDescending(x => x.Title).DistinctBy((x, y) => x.Title == y.Title).ToList();

						foreach (var item in _listTrimestre)
						{
							adapter.Add(item.Title);
						}

						this.spinner_trimestre.Adapter = adapter;
					}
				}
			});
		}

		void LoadLicoes()
		{
			// This runs on the worker task when called from Init, or on the UI thread when called
			// from t_Elapsed. Only the adapter and view changes are posted to the UI thread.
			if (_listLicao != null && _listLicao.Count() > 0)
			{
				_listLicao = _listLicao.OrderByDescending(x => x.Title).DistinctBy((x, y) => x.Title == y.Title).ToList();
				Activity.RunOnUiThread(() =>
				{
                    _listviewAdapter = new LicaoAdapter(Activity, _listLicao);
                    _listView.Adapter = _listviewAdapter;
                    Load(false);
                });
				return;
			}

			// OpenPopup keeps a second popup from opening while one is already set up or shown.
			if (!OpenPopup)
			{
				OpenPopup = true;

                Activity.RunOnUiThread(() =>
                {
                    var noconnetion = Activity.LayoutInflater.Inflate(Resource.Layout.Popup, null);
                    global::Android.Support.V7.App.AlertDialog.Builder builder = new global::Android.Support.V7.App.AlertDialog.Builder(Activity);

                    var text = noconnetion.FindViewById<TextView>(Resource.Id.txt_popup);
                    text.Text = Resources.GetString(Resource.String.sem_internet);
                    text.SetTextColor(global::Android.Content.Res.ColorStateList.ValueOf(global::Android.Graphics.Color.Black));
                    text.TextSize = HomeActivity.TextSize;

                    builder.SetView(noconnetion);
                    builder.SetPositiveButton(Resources.GetString(Resource.String.Tentar_novamente), (e, i) =>
                    {
                        // Retry restarts the whole Init and allows a popup again on the next empty
                        // result.
                        Init();
                        OpenPopup = false;
                    });
                    builder.SetNegativeButton(Resources.GetString(Resource.String.Cancelar), (e, i) =>
                    {
                        builder.Dispose();
                        // Cancel leaves OpenPopup true, so this fragment instance shows no further
                        // popup, and the progress view is closed.
                        OpenPopup = true;
                        Load(false);
                    });
                    builder.Show();
                });
			}
		}

		void t_Elapsed(object sender, ElapsedEventArgs e)
		{
			Activity.RunOnUiThread(() =>
			{
				if (IsLoad)
				{
					// While loading, the first tick resets the label to the loading text and waits
					// 5 more seconds. A tick that finds that label already shown forces LoadLicoes
					// with whatever lessons are held, which either ends the load or offers the
					// popup.
					if (_nome_progress.Text != Resources.GetString(Resource.String.carregandolicoes))
					{
                        _nome_progress.Text = Resources.GetString(Resource.String.carregandolicoes);
						t.Interval = 5000;
						t.Start();
					}
					else
					{
						LoadLicoes();
					}
				}
				else
				{
					t.Stop();
				}
			});
		}
        /// <summary>
        /// Ao clicar escolher a licao
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		void _listView_Click(object sender, AdapterView.ItemClickEventArgs e)
		{
			// The lesson and its quarter reach HomeFragment through its static Licao property,
			// which is set before that fragment is started.
			HomeFragment.Licao = new LicaoSemanaResult();
			HomeFragment.Licao.licao = _listLicao[e.Position];
			HomeFragment.Licao.trimestre = _trimestre;

			HomeActivity.OnStarFragment(new HomeFragment());
		}

		void Load(bool isload, bool content = false)
		{
			// IsLoad changes before the views do. Ending a load also stops the timer, so no later
			// tick forces LoadLicoes.
			IsLoad = isload;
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
