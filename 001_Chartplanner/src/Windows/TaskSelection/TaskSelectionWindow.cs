/*
 * Supplies the view models bound by the task selection windows: one per button, holding its label,
 * icon, tooltip, visibility and the action it runs, and one per window, holding the title, text,
 * optional error line and the list of buttons. Icons are looked up by key in the application
 * resources, so each name passed in must be the key of an IconResource there. A subclass adds a
 * toggle that reads and writes the global setting for auto-updating ENC data.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Chartplanner.Manager.Settings;
using Chartplanner.UserControls.Icons;
using Chartplanner.WpfUtils;

namespace Chartplanner.Windows.TaskSelection
{
    internal class TaskButtonDataContext : ObservableBase
    {
        private readonly Action _commandAction;
        private readonly bool _canExecute;

        public TaskButtonDataContext(string text, string iconName, string toolTip, Action commandAction, bool canExecute = true, bool isVisible = true)
        {
            Text = text;
            ToolTip = toolTip;
            IsVisible = isVisible;
            Icon = (IconResource)Application.Current.Resources[iconName];

            _commandAction = commandAction;
            _canExecute = canExecute;
        }

        /// <summary>
        /// A new RelayCommand is built on each read; it runs the stored action and reports the
        /// enabled flag fixed at construction, so a button's enabled state never changes later.
        /// </summary>
        public ICommand Command => new RelayCommand(_ => _commandAction(), _ => _canExecute);

        public IconResource Icon { get; }
        public string Text { get; }
        public string ToolTip { get; }
        public bool IsVisible { get; }
    }

    internal class TaskSelectionDataContext : ObservableBase
    {
        public TaskSelectionDataContext(string title, string text, string iconName, string errorMessage, bool showError, ICollection<TaskButtonDataContext> buttons)
        {
            Title = title;
            Text = text;
            ErrorMessage = errorMessage;
            ShowError = showError;
            Buttons = buttons;
            Icon = (IconResource)Application.Current.Resources[iconName];
        }

        public string Title { get; }
        public string Text { get; }
        public string ErrorMessage { get; }
        public bool ShowError { get; }

        public IconResource Icon { get; }
        public ICollection<TaskButtonDataContext> Buttons { get; }
    }

    internal class UpdateEncDataTaskSelectionDataContext : TaskSelectionDataContext
    {
        public UpdateEncDataTaskSelectionDataContext(string title, string text, string iconName, string errorMessage, bool showError, ICollection<TaskButtonDataContext> buttons)
            : base(title, text, iconName, errorMessage, showError, buttons)
        {
        }

        public bool ShouldAutoUpdateData
        {
            get => GlobalSettingsManager.GetSetting(s => s.AutoUpdateEncData);
            set
            {
                // Saves and notifies only on a real change, so a binding that sets the same value
                // again neither rewrites the setting nor raises PropertyChanged.
                if (GlobalSettingsManager.GetSetting(s => s.AutoUpdateEncData) == value)
                {
                    return;
                }
                GlobalSettingsManager.SaveSetting(s => s.AutoUpdateEncData = value);
                RaisePropertyChanged(nameof(ShouldAutoUpdateData));
            }
        }
    }
}
