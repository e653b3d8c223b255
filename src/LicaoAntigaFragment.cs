/*
 * Shows the lessons of a quarter picked from a spinner. OnCreateView wires the list and the
 * spinner, prepares a 10-second timer and calls Init, which fills the quarter spinner from a
 * worker task. Each spinner selection then calls CarregaDados, which reads lessons from the local
 * database, falls back to the REST service, and binds the result to the list. Spinner and list
 * positions are read back by index into the quarter and lesson fields, so both fields must keep
 * the order in which they were bound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.Support.V4.Widget;
using Android.Support.V7.View.Menu;

namespace EscolaSabatina.Android
{
	public class LicaoAntigaFragment : Fragment
	{
		View _view { set; get; }
		LinearLayout layout_licaoantiga_progress { set; get; }
		LinearLayout layout_licaoantiga_content { set; get; }
		ListView list_licaotrimestre { set; get; }
		Spinner spinner_trimestre { set; get; }
		Spinner spinner_ano { set; get; }
		Button btn_buscarlicao { set; get; }

		List<Licao> Lista { get; set; }
		List<Trimestre> _listTrimestre { get; set; }
		System.Timers.Timer t { set; get; }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			HasOptionsMenu = true;
			_view = inflater.Inflate(Resource.Layout.LicaoAntiga, null);
			list_licaotrimestre = _view.FindViewById<ListView>(Resource.Id.list_licaoantiga_licao);
			list_licaotrimestre.ItemClick += ListViewClick;

			layout_licaoantiga_progress = _view.FindViewById<LinearLayout>(Resource.Id.layout_trimestre_progress);
            layout_licaoantiga_content= _view.FindViewById<LinearLayout>(Resource.Id.layout_licao_content);
            spinner_trimestre = _view.FindViewById<Spinner>(Resource.Id.spinner_trimestre);
            spinner_trimestre.ItemSelected += Spinner_trimestre_ItemSelected;

            // System.Timers.Timer raises Elapsed on a thread-pool thread, so t_Elapsed posts its
            // work to the UI thread. After 10 000 ms it ends the loading state whether or not
            // loading has finished.
            t = new System.Timers.Timer();
            t.Interval = 10000;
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
			// The position indexes _listTrimestre directly. This lines up because LoadTimestre
			// replaces that field with the same sorted list whose titles it adds to the adapter.
			var item = _listTrimestre[e.Position];
			CarregaDados(item.Numero, item.Ano);
		}

		private void Init()
		{
			t.Start();
			Loading(true);
			System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				// A list kept from an earlier call is reused. Only a null result from the local
				// database, not an empty list, leads to the REST call below.
				_listTrimestre = _listTrimestre == null ? new TrimestreDatabase(Activity).List() : _listTrimestre;
				if (_listTrimestre == null)
				{
					var trime = new RestService(Activity).GetTrimestres();
					_listTrimestre = trime != null && trime.result ? trime.data : _listTrimestre;
				}

				LoadTimestre();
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
                        // The list is sorted by Title descending and passed to DistinctBy with a
                        // title comparison. The result replaces the field so that spinner
                        // positions match its indices.
                        _listTrimestre = _listTrimestre.OrderByDescending(x => x.Title).DistinctBy((x, y) => x.Title == y.Title).ToList();

                        foreach (var item in _listTrimestre)
                        {
                            adapter.Add(item.Title);
                        }

                        this.spinner_trimestre.Adapter = adapter;
                    }
                }

                Loading(false);
            });
		}

		void ListViewClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// The clicked lesson is handed over through the static LicaoTabsFragment.Licao, which
			// must be set before the new fragment is started.
			var item = Lista[e.Position];
			LicaoTabsFragment.Licao = new LicaoSemanaResult();
			LicaoTabsFragment.Licao.licao = item;

			HomeActivity.OnStarFragment(new LicaoTabsFragment());
		}

		void BuscarLicao(object sender, EventArgs e)
		{
			var x = this.spinner_trimestre.SelectedItem;
			var ano = this.spinner_ano.SelectedItem;
			CarregaDados(x.ToString().Replace("º", ""), ano.ToString());
		}

		async void CarregaDados(string trimestre, string ano)
		{
            // Clearing the list and the adapter first keeps the previous quarter's lessons from
            // showing while the new ones load.
            Lista = new List<Licao>();
			list_licaotrimestre.Adapter = null;
			Loading(true);
			await System.Threading.Tasks.Task.Run(() =>
			{
				// Any exception is swallowed. Whatever Lista held at that moment is still bound
				// below, and loading ends.
				try
				{
					if (Lista == null || Lista.Count() <= 0)
					{
						DadosDB(trimestre, ano);
						// Fewer than 12 local lessons count as incomplete. With 11 cached lessons
						// the web is queried, and its result replaces the local list only when the
						// REST lookup succeeds.
						if (Lista == null || Lista.Count() <= 0 || Lista.Count() < 12)
						{
							DadosWeb(trimestre, ano);
						}
					}
				}
				catch (Exception) { }
			});
			// The code after the await touches views, so it relies on resuming on the UI thread's
			// synchronization context.
			if (Lista != null && Lista.Count() > 0)
			{
				Lista = Lista.OrderBy(x => x.Title).DistinctBy((x, y) => x.Title == y.Title).ToList();
				list_licaotrimestre.Adapter = new LicaoAdapter(Activity, Lista);
			}
			Loading(false);
		}
		void DadosWeb(string t, string ano)
		{
			var trimestresResult = new RestService(Activity).GetTrimestres();
			if (trimestresResult != null && trimestresResult.result && trimestresResult.data != null)
			{
				// The quarter is matched by year and number against the full REST quarter list.
				// When nothing matches, Lista stays as the database left it.
				var trimestre = trimestresResult.data.Where(x => x.Ano == ano && x.Numero == t).FirstOrDefault();
				if (trimestre != null)
				{
					var ox = new RestService(Activity).GetLicoes(trimestre.Guid);
					if (ox != null && ox.result)
					{
						Lista = new List<Licao>(ox.data);
						Lista = Lista.OrderBy(x => x.Title).ToList();
					}
				}
			}

		}
		void DadosDB(string t, string ano)
		{
			var trimestre = new TrimestreDatabase(Activity).GetTrimestre(t, ano);
			if (trimestre != null)
			{
				var ox = new LicaoDatabase(Activity).GetTrimestre(trimestre.Guid);
				if (ox != null)
				{
					Lista = ox.OrderBy(x => x.Title).ToList();
				}
			}
		}
		void Loading(bool v)
		{
			if (v)
			{
				layout_licaoantiga_progress.Visibility = ViewStates.Visible;
				layout_licaoantiga_content.Visibility = ViewStates.Invisible;
			}
			else
			{
				layout_licaoantiga_progress.Visibility = ViewStates.Invisible;
				layout_licaoantiga_content.Visibility = ViewStates.Visible;
			}
		}



		void t_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Without Stop the timer would keep firing every 10 seconds, because AutoReset
			// defaults to true.
			Activity.RunOnUiThread(() => { Loading(false); t.Stop(); });
		}
	}
}
