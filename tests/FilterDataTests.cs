/*
 * Exercises the filter service on the sample data: reading and saving screen groups, templates and
 * master filters, validating master-filter SQL, adding a patient to a group along with each way
 * that can be refused, and running a group's filter panels with or without a template's master
 * filter. Panel builds the XML the filter methods read, with one equality condition on a PERSON
 * field. NoPanels is the same root element with no condition. Add wraps AddPatientToGroup so the
 * cases differ only in patient, group and whether duplicates are ignored, with type key 1 fixed.
 */
using System;
using System.Data;
using System.Linq;
using MassScheduling.Services.Interface;
using Qualerex.MassScheduling.Common;
using Qualerex.MassScheduling.Services;
using Qualerex.MassScheduling.Services.Interface;
using Velneto.RISr2.Datastore.WebReference;
using Xunit;

namespace MassScheduling.Tests
{
    public class FilterDataTests : ModuleTest
    {
        private const string NoPanels = "<FilterFields />";

        private IFilterData Filters
        {
            get { return Service<IFilterData>(); }
        }

        /// <summary>
        /// Field, type and value are placed into the XML as given; the relation is "=", and the
        /// field is taken from the PERSON table of the PersonDetail set.
        /// </summary>
        private static string Panel(string field, string type, string value)
        {
            return "<FilterFields><Panel><DataSet>PersonDetail</DataSet><DataTable>PERSON</DataTable><DataField>" + field
                + "</DataField><DataType>" + type + "</DataType><Relation>=</Relation><Value>" + value + "</Value></Panel></FilterFields>";
        }

        /// <summary>
        /// Returns whatever AddPatientToGroup returns, and hands back its duplicated flag and
        /// message so tests can tell why a patient was refused.
        /// </summary>
        private bool Add(decimal patient, decimal group, bool ignoreDuplicates, out bool duplicated, out string message)
        {
            AddPatientToGroupEventArgs args = new AddPatientToGroupEventArgs
            {
                PatientKey = patient, ScreenGroupId = group, screeningGroupTypeKey = 1, ignoreDuplicates = ignoreDuplicates
            };
            return Filters.AddPatientToGroup(args, out duplicated, out message);
        }

        [Fact]
        public void FilterGroupsTemplatesMasterFiltersAndAGroupsPatientsAreRead()
        {
            MassSchedulingFilterGroups groups = Filters.GetFilterGroups();
            // Counts in order: four groups, two templates, one master filter.
            Assert.Equal(new[] { 4, 2, 1 }, new[] { groups.MM_SCREEN_GROUP.Rows.Count, groups.MM_SCREEN_GRP_TEMPLATE.Rows.Count, groups.MM_MASTER_FILTER.Rows.Count });
            Assert.Equal(4, Filters.GetFilterGroupsByType(1).MM_SCREEN_GROUP.Rows.Count);
            // Type 2 has no groups, so the table is empty rather than missing.
            Assert.Empty(Filters.GetFilterGroupsByType(2).MM_SCREEN_GROUP.Rows);
            Assert.Equal(new[] { 1m, 2m }, Keys(Filters.GetFilterGroupTemplates().MM_SCREEN_GRP_TEMPLATE, "MM_SCREEN_GRP_TEMPLATE_KEY"));
            Assert.Equal(new[] { 1m }, Keys(Filters.GetFilterGroupMasterFilters().MM_MASTER_FILTER, "MM_MASTER_FILTER_KEY"));
            Assert.Equal(new[] { 1m, 2m, 4m }, Keys(Filters.GetPatientsByScreenGroup(1).MM_SCREEN_GRP_X_PATIENT, "PATIENT_PERSON_KEY"));
        }

        [Fact]
        public void TemplatesMasterFiltersAndGroupsAreSaved()
        {
            MassSchedulingFilterGroups templates = Filters.GetFilterGroupTemplates();
            // The null first value leaves the key unset in the new row; the save is expected to
            // return 3, and a third template is present after re-reading.
            templates.MM_SCREEN_GRP_TEMPLATE.Rows.Add(null, "Recall");
            Assert.Equal(3m, Filters.UpdateMassSchedulingScreenGroupTemplates(templates));

            MassSchedulingFilterGroups masterFilters = Filters.GetFilterGroupMasterFilters();
            masterFilters.MM_MASTER_FILTER.Rows[0]["VALUE"] = "PERSON.SEX = 'F'";
            // Saving a changed master filter is expected to return 0, unlike the template save
            // above.
            Assert.Equal(0m, Filters.UpdateMassSchedulingMasterFilters(masterFilters));

            MassSchedulingFilterGroups groups = Filters.GetFilterGroups();
            // Values follow the table's column order; NoPanels gives the new group an empty
            // filter. The save returns 5, and the group is later found under key 5.
            groups.MM_SCREEN_GROUP.Rows.Add(null, "Recall group", 1m, 3m, NoPanels, "Y");
            Assert.Equal(5m, Filters.UpdateMassSchedulingFiltersData(groups, "UpdateMMScreenGroupTable"));
            // An unknown update name is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => Filters.UpdateMassSchedulingFiltersData(groups, "UpdateNothing"));

            // Re-reading shows that all three saves took effect.
            groups = Filters.GetFilterGroups();
            Assert.Equal(3, groups.MM_SCREEN_GRP_TEMPLATE.Rows.Count);
            Assert.Equal("PERSON.SEX = 'F'", groups.MM_MASTER_FILTER.Rows[0]["VALUE"]);
            Assert.Equal("Recall group", groups.MM_SCREEN_GROUP.Rows.Find(5m)["NAME"]);
        }

        [Fact]
        public void AGivenSetIsFilledWithTemplatesGroupsMasterFiltersAndAGroupsPatients()
        {
            MassSchedulingFilterGroups ds = new MassSchedulingFilterGroups();
            // All four fills write into one caller-owned set; the patient fill takes group 1,
            // which has three patients.
            Filters.FillScreenGroupTemplates(ds);
            Filters.FillScreenGroups(ds);
            Filters.FillMasterFilters(ds);
            Filters.FillPatientsByScreenGroup(ds, 1);
            Assert.Equal(new[] { 2, 4, 1, 3 }, new[] { ds.MM_SCREEN_GRP_TEMPLATE.Rows.Count, ds.MM_SCREEN_GROUP.Rows.Count,
                ds.MM_MASTER_FILTER.Rows.Count, ds.MM_SCREEN_GRP_X_PATIENT.Rows.Count });
        }

        [Fact]
        public void AMasterFilterIsValidatedOnThePersons()
        {
            // A valid clause yields an empty string, while an unknown column yields a message that
            // names it.
            Assert.Equal("", Filters.ValidateMasterFilterSql("SITE_PERSON.SEX = 'F' AND PATIENT.VIP = 'N'"));
            Assert.Contains("PERSON.SHOE_SIZE", Filters.ValidateMasterFilterSql("PERSON.SHOE_SIZE = 38"));
        }

        [Fact]
        public void APatientIsAddedToAGroup()
        {
            bool duplicated;
            string message;
            // Patient 3 is not yet in group 3, so the add succeeds with an empty message.
            Assert.True(Add(3, 3, false, out duplicated, out message));
            Assert.Equal("", message);
            Assert.Equal(new[] { 3m }, Keys(Filters.GetPatientsByScreenGroup(3).MM_SCREEN_GRP_X_PATIENT, "PATIENT_PERSON_KEY"));
        }

        [Fact]
        public void APatientInTheGroupADuplicateOrOutsideTheMasterFilterIsRefused()
        {
            bool duplicated;
            string message;
            // Patient 2 already belongs to group 1, so the add is refused with the
            // group-membership message.
            Assert.False(Add(2, 1, false, out duplicated, out message));
            Assert.Equal(FilterDataService.PATIENT_BELONGS_TO_GROUP, message);
            // Patient 1 is in another group, so without ignoreDuplicates it is refused with
            // duplicated set and the message "DUPLICATES"; passing true on the next call adds it.
            Assert.False(Add(1, 3, false, out duplicated, out message));
            Assert.True(duplicated);
            Assert.Equal("DUPLICATES", message);
            Assert.True(Add(1, 3, true, out duplicated, out message));
            // Patient 5 fails the master filter; duplicated stays false, which tells this refusal
            // apart from the duplicate one.
            Assert.False(Add(5, 3, false, out duplicated, out message));
            Assert.False(duplicated);
            Assert.Equal(FilterDataService.PATIENT_DOES_NOT_MATCH_MASTER_FILTER, message);
            // Of the four attempts, only the one that ignored duplicates left a link in group 3.
            Assert.Equal(new[] { 1m }, Keys(Filters.GetPatientsByScreenGroup(3).MM_SCREEN_GRP_X_PATIENT, "PATIENT_PERSON_KEY"));
        }

        [Fact]
        public void APatientsSchedulingForAType()
        {
            // For patient 4 and type 1, the single row holds 1, 1 and "Y".
            DataTable scheduling = Filters.getPatientScheduling(4, 1);
            Assert.Equal(new object[] { 1m, 1m, "Y" }, scheduling.Rows.Cast<DataRow>().Single().ItemArray);
            // The scheduling service has a method of the same name; for patient 3 its single row
            // is marked inactive.
            DataTable inactive = Service<ISchedulingData>().getPatientScheduling(3, 1);
            Assert.Equal("N", inactive.Rows.Cast<DataRow>().Single()["Active"]);
        }

        [Fact]
        public void AGroupFilterRunsThePanelsWithTheTemplatesMasterFilter()
        {
            // With no panels, the run returns persons 1 to 4, and setting the third argument to
            // true narrows that to person 3 alone.
            Assert.Equal(new[] { 1m, 2m, 3m, 4m }, Keys(Filters.RunGroupFilter(NoPanels, 1, false, 1).Tables[0], "PERSON_KEY"));
            Assert.Equal(new[] { 3m }, Keys(Filters.RunGroupFilter(NoPanels, 1, true, 1).Tables[0], "PERSON_KEY"));
            // A LAST_NAME panel narrows the result to the one matching person, 2.
            Assert.Equal(new[] { 2m }, Keys(Filters.RunGroupFilter(Panel("LAST_NAME", "System.String", "Cohen"), 1, false, 1).Tables[0], "PERSON_KEY"));
        }

        [Fact]
        public void ATemplateWithoutAMasterFilterRunsThePanelsAlone()
        {
            // With template 2, which has no master filter, the panel alone picks person 6, who is
            // absent from template 1's results above.
            Assert.Equal(new[] { 6m }, Keys(Filters.RunGroupFilter(Panel("PERSON_KEY", "System.Decimal", "6"), 2, false, 1).Tables[0], "PERSON_KEY"));

            MassSchedulingFilterGroups masterFilters = Filters.GetFilterGroupMasterFilters();
            // An always-true master filter leaves the panel as the only restriction: the surname
            // panel still yields person 2, and the count is 1.
            masterFilters.MM_MASTER_FILTER.Rows[0]["VALUE"] = "1 = 1";
            Filters.UpdateMassSchedulingMasterFilters(masterFilters);
            int duplicates;
            Assert.Equal(new[] { 2m }, Keys(Filters.RunGroupFilter(Panel("LAST_NAME", "System.String", "Cohen"), 1, false, 1).Tables[0], "PERSON_KEY"));
            Assert.Equal(1, Filters.GetNumberOfPatientsMatchFilter(Panel("LAST_NAME", "System.String", "Cohen"), 1, 1, out duplicates));
        }

        [Fact]
        public void AClauseTheServerRejectsGivesNullAndMinusOne()
        {
            int duplicates;
            // An unknown column makes the server reject the clause, so the run returns null, the
            // count returns -1 and the duplicates count is 0.
            Assert.Null(Filters.RunGroupFilter(Panel("SHOE_SIZE", "System.Decimal", "38"), 1, false, 1));
            Assert.Equal(-1, Filters.GetNumberOfPatientsMatchFilter(Panel("SHOE_SIZE", "System.Decimal", "38"), 1, 1, out duplicates));
            Assert.Equal(0, duplicates);
        }

        [Fact]
        public void AGroupWithNewMatchesIsReturnedAndOneWithoutGivesNull()
        {
            // Group 1 has new matches, person 3 among them; group 2 has none, so its rerun returns
            // null instead of an empty set.
            Assert.Contains(3m, Keys(Filters.ReRunGroupFilter(1, false).Tables[0], "PERSON_KEY"));
            Assert.Null(Filters.ReRunGroupFilter(2, false));
        }

        [Fact]
        public void ThePatientsMatchingAFilterAreCountedWithTheirDuplicates()
        {
            int duplicates;
            // With no panels under template 1, four persons match, and three of them are counted
            // as duplicates.
            Assert.Equal(4, Filters.GetNumberOfPatientsMatchFilter(NoPanels, 1, 1, out duplicates));
            Assert.Equal(3, duplicates);
        }

        [Fact]
        public void TheNewPatientsOfAGroupAreCountedWithTheirDuplicates()
        {
            int duplicates;
            // Group 1 yields one new patient and no duplicates; group 3 yields four new patients,
            // three of them duplicates.
            Assert.Equal(1, Filters.GetNumberOfNewPatientsInMammographyFilter(1, out duplicates));
            Assert.Equal(0, duplicates);
            Assert.Equal(4, Filters.GetNumberOfNewPatientsInMammographyFilter(3, out duplicates));
            Assert.Equal(3, duplicates);
        }

        [Fact]
        public void PatientsAlreadyInTheGroupAreLeftOutWhenAdding()
        {
            // Patient 3 is in both calls but is stored once, so the group ends with keys 3, 5 and
            // 6 and no repeats.
            Filters.UpdateScreenGroupXPatientTable(3, PatientKeys(3, 5));
            Filters.UpdateScreenGroupXPatientTable(3, PatientKeys(3, 6));
            Assert.Equal(new[] { 3m, 5m, 6m }, Keys(Filters.GetPatientsByScreenGroup(3).MM_SCREEN_GRP_X_PATIENT, "PATIENT_PERSON_KEY"));
        }
    }
}
