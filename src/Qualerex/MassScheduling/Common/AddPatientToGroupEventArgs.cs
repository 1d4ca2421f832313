using System;

namespace Qualerex.MassScheduling.Common
{
    /// <summary>
    /// The patient to add to a screening group, and whether being a duplicate is ignored.
    /// </summary>
    public class AddPatientToGroupEventArgs : EventArgs
    {
        public decimal PatientKey { get; set; }

        public decimal ScreenGroupId { get; set; }

        public decimal screeningGroupTypeKey { get; set; }

        public bool ignoreDuplicates { get; set; }
    }
}
