/*
 * View model behind a progress dialog. It holds a title, a message and a Minimum-to-Maximum range,
 * keeps Progressed clamped inside that range, and raises property-change notifications for the
 * view. Work code reports through SetMessage, SetProgressed and ProgressIncrement; on large
 * ranges, ProgressIncrement publishes only every Nth call. Close and cancel are RelayCommands that
 * raise the OnClose and OnCancel events. Every message, close and cancel is also written to the
 * log.
 */
using System.Threading;
using System.Windows.Input;
using Chartplanner.Manager.Logmanager;
using Chartplanner.WpfUtils;

namespace Chartplanner.Manager.UserInteraction
{
    public class ProcressIndicatorDataContext : ObservableBase, IProgressIndicator
    {
        /// <summary>
        /// Maximum is applied first when the minimum exceeds the default maximum of 100, so the
        /// minimum is checked against the real maximum.
        /// </summary>
        public ProcressIndicatorDataContext(string title, string message, int minimum = 0, int maximum = 100,
            bool showClose = true, bool showCancel = false)
        {
            Title = title;
            Message = message;
            // For example, minimum 150 with maximum 300 sets Maximum to 300 before setting Minimum
            // to 150. The increment step stays 1 here; only SetMaximum and SetMinumum recompute
            // it.
            if (minimum > Maximum) Maximum = maximum;
            Minimum = minimum;
            Maximum = maximum;
            ShowClose = showClose;
            ShowCancel = showCancel;
        }

        #region IProgressIndicator

        public bool ShowCancel { get; set; }

        public bool ShowClose { get; set; }

        #endregion

        public string Title { get; }

        #region Message
        private string _message;
        public string Message { get { return _message; } private set { _message = value; RaisePropertyChanged(nameof(Message)); } }

        public void SetMessage(string message)
        {
            new LoggingFactory().Controller.CpLogger.Log("Progress: " + message);
            Message = message;
        }
        #endregion

        #region Maximum
        private int _maximum = 100;
        public int Maximum
        {
            get { return _maximum; }
            private set
            {
                // Each bound is checked against the other, so the order of calls matters. To move
                // the range from 0..100 to 200..300, call SetMaximum before SetMinumum; otherwise
                // Minimum 200 is above Maximum 100 and throws.
                if (_maximum != value)
                {
                    // check consistency with (potentially new) Minimum
                    if (value < Minimum) throw new System.ArgumentOutOfRangeException("value must be >= Minimum");

                    _maximum = value;
                    RaisePropertyChanged(nameof(Maximum));
                }
            }
        }
        public void SetMaximum(int maximum)
        {
            Maximum = maximum;
            _internalIncrementalStepTaken = 0;
            // Ranges wider than 200 publish about 100 updates. For example, 0..1000 gives step 10,
            // so only every 10th ProgressIncrement call is shown, while 0..150 gives step 1.
            _internalIncrementalStep = (Maximum - Minimum > 200) ? (Maximum - Minimum) / 100 : 1;
        }
        #endregion

        #region Minimum
        private int _minimum;
        public int Minimum
        {
            get { return _minimum; }
            private set
            {
              if (_minimum != value)
                {
                    // check consistency with (potentially new) Maximum
                    if (value > Maximum) throw new System.ArgumentOutOfRangeException("value must be <= Maximum");

                    _minimum = value;
                    RaisePropertyChanged(nameof(Minimum));
                }
            }
        }
        public void SetMinumum(int minimum)
        {
            Minimum = minimum;
            _internalIncrementalStepTaken = 0;
            _internalIncrementalStep = (Maximum - Minimum > 200) ? (Maximum - Minimum) / 100 : 1;
        }
        #endregion

        #region Progressed
        private int _progressed;
        public int Progressed
        {
            get { return _progressed; }
            private set
            {
                // Out-of-range values are clamped rather than rejected; for example, 120 on a
                // 0..100 range shows as 100.
                if (value < Minimum) value = Minimum;
                if (value > Maximum) value = Maximum;

                // Only real changes notify and sleep, so each shown step costs 10 ms, and 100
                // steps add about a second.
                if (_progressed != value)
                {
                    _progressed = value;
                    RaisePropertyChanged(nameof(Progressed));

                    // prevent user feedback timeout slowering server execution
                    Thread.Sleep(10);
                }
            }
        }

        public void SetProgressed(int progressed)
        {
            // Sets the shown value and the running total together and restarts the step count, so
            // later increments continue from this value.
            Progressed = _internalProcessed = progressed;
            _internalIncrementalStepTaken = 0;
        }
        #endregion

        #region Progress
        private int _internalProcessed;
        private int _internalIncrementalStep = 1;
        private int _internalIncrementalStepTaken;

        /// <summary>
        /// Adds every increment to the running total but publishes only when the call count reaches
        /// the step. The step counts calls, not amounts, and the total is clamped only when it is
        /// published.
        /// </summary>
        public void ProgressIncrement(int increment = 1)
        {
            _internalProcessed += increment;
            if (++_internalIncrementalStepTaken == _internalIncrementalStep)
            {
                Progressed = _internalProcessed;
                _internalIncrementalStepTaken = 0;
            }
        }
        #endregion

        #region CloseCommand
        public event System.EventHandler OnClose;

        public ICommand CloseCommand
        {
            get
            {
                // A new RelayCommand is built on each read. The CanClose setter raises
                // CloseCommand, so the view fetches a command whose can-execute sees the new
                // value.
                return new RelayCommand(
                    exec => Close(),
                    canExe => CanClose
                    );
            }
        }

        public void Close()
        {
            new LoggingFactory().Controller.CpLogger.Log("Progress: closing");
            OnClose?.Invoke(this, null);
        }

        #region CanClose
        private bool _canClose;
        public bool CanClose
        {
            get { return _canClose; }
            private set { _canClose = value; RaisePropertyChanged(nameof(CanClose)); RaisePropertyChanged(nameof(CloseCommand)); }
        }

        public void SetCanClose(bool canClose)
        {
            CanClose = canClose;

            // Once closing is allowed and RestartManager reports a restart as required, the dialog
            // closes itself without waiting for the user.
            if (_canClose && Manager.ApplicationManager.RestartManager.Instance.IsRestartRequired)
            {
                Close();
            }
        }
        #endregion

        #endregion

        #region CanceCommand
        public event System.EventHandler OnCancel;

        public ICommand CancelCommand
        {
            get
            {
                // Follows the same pattern as CloseCommand; the CanCancel setter refreshes it.
                return new RelayCommand(
                    exec => Cancel(),
                    canExe => CanCancel
                    );
            }
        }

        public void Cancel()
        {
            new LoggingFactory().Controller.CpLogger.Log("Progress: cancelling");
            OnCancel?.Invoke(this, null);
        }

        #region CanCancel
        private bool _canCancel;
        public bool CanCancel
        {
            get { return _canCancel; }
            private set { _canCancel = value; RaisePropertyChanged(nameof(CanCancel)); RaisePropertyChanged(nameof(CancelCommand));}
        }

        public void SetCanCancel(bool canCancel)
        {
            CanCancel = canCancel;
        }
        #endregion

        #endregion

    }
}
