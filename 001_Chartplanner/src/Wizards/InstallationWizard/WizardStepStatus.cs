/*
 * Status of an installation wizard step, where each value's display name comes from nameof of its
 * own member, so a rename updates the display name with it.
 */
using System.ComponentModel.DataAnnotations;
namespace Chartplanner.Wizards.InstallationWizard
{
    public enum WizardStepStatus
    {
        [Display(Name = nameof(Pending))]
        Pending,
        [Display(Name = nameof(InProgress))]
        InProgress,
        [Display(Name = nameof(Completed))]
        Completed,
        [Display(Name = nameof(Skipped))]
        Skipped,
        [Display(Name = nameof(Error))]
        Error,
        [Display(Name = nameof(Cancelled))]
        Cancelled,
    }
}
