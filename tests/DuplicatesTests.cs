/*
 * Checks the duplicates service against the sample data: which patients of a group also sit in
 * another active group, how many of them count once, and how removing patients from a group keeps
 * the scheduled ones. Each test gets the service through the ModuleTest base, so every test starts
 * on reloaded data.
 */
using System.Data;
using System.Linq;
using Qualerex.MassScheduling.Services.Interface;
using Xunit;

namespace MassScheduling.Tests
{
    public class DuplicatesTests : ModuleTest
    {
        /// <summary>
        /// Looked up again on each access in the map the base constructor filled; the dictionary
        /// lookup throws if the type was never registered.
        /// </summary>
        private IDuplicatesData Duplicates
        {
            get { return Service<IDuplicatesData>(); }
        }

        [Fact]
        public void TheDuplicatesOfAGroupAreItsPatientsInAnotherActiveGroup()
        {
            int vipCount;
            // The third argument is passed through as given; the test expects patients 1 and 2,
            // one of them counted into vipCount, and a leading "#" column.
            DataTable duplicates = Duplicates.GetDuplicatesPatientsByScreenGroupType(1, out vipCount, "V_DUPLICATES");
            Assert.Equal(new[] { 1m, 2m }, Keys(duplicates, "PATIENT_PERSON_KEY"));
            Assert.Equal(1, vipCount);
            Assert.Equal("#", duplicates.Columns[0].ColumnName);
        }

        [Fact]
        public void RemovingPatientsKeepsTheScheduledOnes()
        {
            DataTable links = Service<IFilterData>().GetPatientsByScreenGroup(1).MM_SCREEN_GRP_X_PATIENT;
            // Patients 1 and 4 are selected from group 1's links, yet 4 remains afterwards beside
            // 2, which the test name ties to that patient being scheduled.
            Duplicates.RemovePatientFromScreeningGroup(1, links.Select("PATIENT_PERSON_KEY IN (1, 4)").ToList());
            Assert.Equal(new[] { 2m, 4m }, Keys(Service<IFilterData>().GetPatientsByScreenGroup(1).MM_SCREEN_GRP_X_PATIENT, "PATIENT_PERSON_KEY"));
        }

        [Fact]
        public void APatientLinkedTwiceCountsAsOneUniqueDuplicate()
        {
            // Linking patient 1 to group 3 twice gives two duplicate rows but a unique count of
            // one.
            Service<IFilterData>().UpdateScreenGroupXPatientTable(3, PatientKeys(1, 1));
            int vipCount;
            Assert.Equal(2, Duplicates.GetDuplicatesPatientsByScreenGroupType(3, out vipCount, "V").Rows.Count);
            Assert.Equal(1, Duplicates.GetUniqueDuplicatePatientsCount(3));
        }

        [Fact]
        public void OneGroupByKeyAndAllFilterGroups()
        {
            Assert.Equal("Levi family", Duplicates.GetGroup(2)["NAME"]);
            // An unknown key yields null rather than throwing.
            Assert.Null(Duplicates.GetGroup(9));
            Assert.Equal(new[] { 1m, 2m, 3m, 4m }, Keys(Duplicates.GetFilterGroups().MM_SCREEN_GROUP, "MM_SCREEN_GROUP_KEY"));
        }
    }
}
