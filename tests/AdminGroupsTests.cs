/*
 * Tests the admin groups service against fixed data: the active and all groups of type 1 with
 * their counts, filtering by the zero state, column mappings and statuses, locking between two
 * users, deletion and the signed-in user. Each test gets its service through Service<T>() and
 * compares key columns through Keys.
 */
using System.Data;
using System.Linq;
using Qualerex.MassScheduling.Common;
using Qualerex.MassScheduling.Services.Interface;
using Xunit;

namespace MassScheduling.Tests
{
    public class AdminGroupsTests : ModuleTest
    {
        private IAdminGroupsService Admin
        {
            get { return Service<IAdminGroupsService>(); }
        }

        [Fact]
        public void ActiveGroupsCountTheirPatientsAndOnlyThoseWithPatientsAreNamed()
        {
            DataTable groups = Admin.ActiveMassSchedulingGroupsDataSet(1).Tables[0];
            Assert.Equal(new[] { 1m, 2m, 3m }, Keys(groups, "MM_SCREEN_GROUP_KEY"));
            DataRow spring = groups.Select("MM_SCREEN_GROUP_KEY = 1")[0];
            // In the data store's GroupsDataSet, NOT_SCHEDULED counts a group's links without an
            // SPS_ID, and each _TOTALSTATUS column counts the links whose SPS has that column's
            // status, so group 1 has two unbooked patients and one scheduled one.
            Assert.Equal(new object[] { 2m, 1m, 0m }, new[] { spring["NOT_SCHEDULED"], spring["SCHEDULED_TOTALSTATUS"], spring["COMPLETED_TOTALSTATUS"] });
            Assert.Equal(new[] { "Spring screening", "Levi family" }, Admin.GetActiveGroupsNames(1));
        }

        [Fact]
        public void TheZeroStateKeepsOnlyTheGroupsWithoutPatients()
        {
            DataSet groups = Admin.GetRelevantActiveGroups(Admin.ActiveMassSchedulingGroupsDataSet(1), InactiveGroupState.EqualsZero);
            // Group 3 is the only active group with no patients, which is also why 722 names only
            // two groups.
            Assert.Equal(new[] { 3m }, Keys(groups.Tables[0], "MM_SCREEN_GROUP_KEY"));
        }

        [Fact]
        public void AllGroupsOfATypeIncludeTheInactiveOnes()
        {
            // Group 4 appears here but not in 719, so it is the inactive one.
            Assert.Equal(new[] { 1m, 2m, 3m, 4m }, Keys(Admin.MassSchedulingGroupsDataSet(1).Tables[0], "MM_SCREEN_GROUP_KEY"));
        }

        [Fact]
        public void ColumnMappingsOfATypeAndTheStatuses()
        {
            Assert.Equal(new[] { 1m, 2m }, Keys(Admin.GetMMColumnMappings(1), "STATUS_KEY"));
            // An unknown type gives an empty table that still carries the mapping columns.
            DataTable none = Admin.GetMMColumnMappings(9);
            Assert.Empty(none.Rows);
            Assert.True(none.Columns.Contains("COLUMN_NAME"));
            Assert.Equal(new[] { "SCHEDULED", "COMPLETED" }, Admin.GetStatuses().Rows.Cast<DataRow>().Select(row => row["CODE"]));
        }

        [Fact]
        public void ALockHeldByOneUserRefusesAnotherUntilReleased()
        {
            Assert.True(Admin.LockMassSchedulingGroup(1, "jdoe"));
            Assert.True(Service<IDuplicatesData>().CheckUserLockedMassSchedulingGroup(1, "jdoe"));
            Assert.False(Admin.LockMassSchedulingGroup(1, "asmith"));
            // Unlocking first checks that the caller holds the lock, so another user's unlock
            // fails just like their lock.
            Assert.False(Admin.UnLockMassSchedulingGroup(1, "asmith"));
            Assert.True(Admin.UnLockMassSchedulingGroup(1, "jdoe"));
            Assert.False(Admin.CheckUserLockedMassSchedulingGroup(1, "jdoe"));
            Assert.True(Admin.LockMassSchedulingGroup(1, "asmith"));
            // The admin unlock clears the lock whoever holds it, so jdoe can lock again.
            Admin.AdminUnLockMassSchedulingGroup(1);
            Assert.True(Admin.LockMassSchedulingGroup(1, "jdoe"));
        }

        [Fact]
        public void AGroupIsDeletedUnlessAnotherUserLocksIt()
        {
            Admin.LockMassSchedulingGroup(2, "asmith");
            Assert.False(Admin.DeleteMassSchedulingGroup(2, "jdoe"));
            Assert.True(Admin.DeleteMassSchedulingGroup(1, "jdoe"));
            Assert.Equal(new[] { 2m, 3m, 4m }, Keys(Admin.MassSchedulingGroupsDataSet(1).Tables[0], "MM_SCREEN_GROUP_KEY"));
            // Deleting group 1 also removes its patient links.
            Assert.Empty(Service<IFilterData>().GetPatientsByScreenGroup(1).MM_SCREEN_GRP_X_PATIENT.Rows);
        }

        [Fact]
        public void TheUserIdIsTheSignedInUser()
        {
            Assert.Equal("jdoe", Admin.UserID);
        }
    }
}
