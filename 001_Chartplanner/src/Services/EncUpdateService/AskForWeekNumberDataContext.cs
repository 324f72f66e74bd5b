/*
 * View model behind the week-number dialog for ENC update requests. The constructor takes the week
 * and year from vessel settings, or from last week when none is stored. Each year change rebuilds
 * PossibleWeeks and pulls an out-of-range week back to 52. The save, email and online commands
 * each raise UpdateMethodSelected with their communication option and the chosen week and year.
 * When WantsBaseSet is true, the fixed start of week 1 of 2015 is sent instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Chartplanner.License;
using Chartplanner.Manager;
using Chartplanner.Manager.Settings;
using Chartplanner.WpfUtils;
using Dalmefen.Shared.Net.DateTimeHelpers;

namespace Chartplanner.Services.EncUpdateService
{
	public class AskForWeekNumberDataContext : ObservableBase
	{
		public event EventHandler<WeekNumberSelectedEventArgs> UpdateMethodSelected;
		public string EncTypeUpdateCdText { get; set; } = "ENC charts updated until:";
		/// <summary>
		/// Built once per instance, so a dialog left open over New Year does not offer the new
		/// year.
		/// </summary>
		public List<int> PossibleYears { get; } = GetPossibleYears();

		public AskForWeekNumberDataContext()
		{
			// A stored week of 0 means no update CD week has been saved yet, so the previous
			// ISO-style week and its year are used.
			bool noUpdateCdWeekStored = VesselSettingsManager.GetSetting<bool>(x => x.UpdateCdWeek == 0);
			if (noUpdateCdWeekStored)
			{
				// Request from last week; the Thursday of that week decides its ISO week and year.
				DateTime lastWeek = DateTime.Now.AddDays(-7);
				// ((int)DayOfWeek + 6) % 7 numbers days Monday=0 to Sunday=6, and 3 minus that
				// moves to the Thursday of the same Monday-based week, e.g. Sunday gives 3-6=-3
				// days and Monday gives +3.
				DateTime lastWeekThursday = lastWeek.AddDays(3 - ((int)lastWeek.DayOfWeek + 6) % 7);
				this.UpdateCdWeek = CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(
					lastWeekThursday, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
				// The year comes from the Thursday, not from lastWeek, so a week spanning New Year
				// gets its ISO week-year; this setter also rebuilds PossibleWeeks.
				this.UpdateCdYear = lastWeekThursday.Year;
			}
			else
			{
				// The week is set before the year, so the year setter checks the stored week
				// against that year's week count.
				this.UpdateCdWeek = VesselSettingsManager.GetSetting<int>(v => v.UpdateCdWeek);
				this.UpdateCdYear = VesselSettingsManager.GetSetting<int>(v => v.UpdateCdYear);
			}

			this.WantsBaseSet = LicenseFactory.Manager.IsImpersonationActive;
			// Checks the week once more against the final year, so PossibleWeeks is filled and
			// UpdateCdWeek is in range before the dialog binds.
			UpdatePossibleWeeks();
		}

		/// <summary>
		/// Returns every year from 2015 up to the current year, inclusive.
		/// </summary>
		private static List<int> GetPossibleYears()
		{
			List<int> years = new List<int>();

			int firstYear = 2015;
			for (int i = firstYear; i <= DateTime.Now.Year; i++)
			{ years.Add(i); }

			return years;
		}

		private void UpdatePossibleWeeks()
		{
			this.PossibleWeeks = Enumerable.Range(1, YearWeek.GetMaxWeekNumberOfYear(this.UpdateCdYear)).ToList();
			// A week outside 1..max, such as 0 or 53 in a 52-week year, is replaced by 52.
			this.UpdateCdWeek = this.PossibleWeeks.Contains(this.UpdateCdWeek) ? this.UpdateCdWeek : 52;
		}

		private List<int> _possibleWeeks;

		public List<int> PossibleWeeks
		{
			get { return this._possibleWeeks; }
			set
			{
				this._possibleWeeks = value;
				this.RaisePropertyChanged(nameof(PossibleWeeks));
			}
		}

		private int _updateCdYear;

		public int UpdateCdYear
		{
			get { return this._updateCdYear; }
			set
			{
				this._updateCdYear = value;
				this.RaisePropertyChanged(nameof(this.UpdateCdYear));
				// Changing the year can change the allowed weeks and reset UpdateCdWeek, which
				// raises its own change notice.
				this.UpdatePossibleWeeks();
			}
		}

		private int _updateCdWeek;

		public int UpdateCdWeek
		{
			get { return this._updateCdWeek; }
			set
			{
				this._updateCdWeek = value;
				this.RaisePropertyChanged(nameof(this.UpdateCdWeek));
			}
		}

		/// <summary>
		/// Each get creates a new RelayCommand.
		/// </summary>
		public ICommand SaveRequestCommand =>
			new RelayCommand(_ => this.SelectedUpdateMethodIs(CommunicationOption.File));

		public ICommand EmailRequestCommand =>
			new RelayCommand(_ => this.SelectedUpdateMethodIs(CommunicationOption.Email));

		public ICommand UpdateOnlineCommand => new RelayCommand(_ =>
				this.SelectedUpdateMethodIs(CommunicationOption.Online),
			_ => CanExecuteUpdateOnlineCommand()
		);

		/// <summary>
		/// NumberOfPublicationsSelected has an internal setter and must be set before binding; at
		/// its default of 0 only the API key decides. 1000 publications still pass.
		/// </summary>
		private bool CanExecuteUpdateOnlineCommand()
		{
			// Api key (license key) is needed to download stuff online
			// And there is a limit of 1001 charts, because of hanging issues
			return LicenseFactory.Manager.CurrentLicense.HasApiKey && this.NumberOfPublicationsSelected < 1001;
		}

		private void SelectedUpdateMethodIs(CommunicationOption updateMethod)
		{
			WeekNumberSelectedEventArgs updateRequest;
			// The base set path ignores the selected week and year and sends week 1 of 2015, the
			// first entry of PossibleYears.
			if (this.WantsBaseSet == false)
			{
				updateRequest = new WeekNumberSelectedEventArgs
				{
					SelectedUpdateMethod = updateMethod,

					UpdateCdWeek = this.UpdateCdWeek,
					UpdateCdYear = this.UpdateCdYear,
				};
			}
			else
			{
				updateRequest = new WeekNumberSelectedEventArgs
				{
					SelectedUpdateMethod = updateMethod,

					UpdateCdYear = 2015,
					UpdateCdWeek = 1,
				};
			}

			// With no subscriber the choice is dropped; the dialog window subscribes in order to
			// close itself.
			this.UpdateMethodSelected?.Invoke(this, updateRequest);
		}

		private bool _wantsBaseSet;

		public bool WantsBaseSet
		{
			get { return _wantsBaseSet; }
			set
			{
				// Assigning an equal value raises no change notice.
				if (_wantsBaseSet == value)
				{ return; }

				_wantsBaseSet = value;
				RaisePropertyChanged(nameof(WantsBaseSet));
			}
		}

		public int NumberOfPublicationsSelected { get; internal set; }

		public class WeekNumberSelectedEventArgs : EventArgs
		{
			public int UpdateCdYear { get; set; }
			public int UpdateCdWeek { get; set; }
			public CommunicationOption SelectedUpdateMethod { get; set; }
		}
	}
}
