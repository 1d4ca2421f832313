/*
 * Tests the scheduling and batch services: SPS durations, the grids for unscheduled patients,
 * procedures and modalities, default timeslots, booking chosen patients into free slots and saving
 * them as a batch, and removing a patient from a group. Schedule copies the default timeslots for
 * key 1 into a new MammoDefaultTimeslot set and calls ScheduleSelected, fixing every argument
 * except the patients, modalities and time range. Booking reduces a stored SPS row to patient,
 * modality, start time and surname, so expected bookings can be compared as plain arrays.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MassScheduling.Services.Interface;
using Qualerex.MassScheduling.Services.Interface;
using Velneto.RISr2.Datastore.WebReference;
using Xunit;

namespace MassScheduling.Tests
{
    public class SchedulingTests : ModuleTest
    {
        /// <summary>
        /// A fixed day for the booking range; the expected start times add hours to it.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2030, 1, 7);

        private ISchedulingData Scheduling
        {
            get { return Service<ISchedulingData>(); }
        }

        private decimal Schedule(List<decimal> patients, List<decimal> modalities, DateTime start, DateTime end)
        {
            MammoDefaultTimeslot timeslots = new MammoDefaultTimeslot();
            timeslots.MAMMO_DEFAULT_TIMESLOT.Merge(Scheduling.getDefaultTimeslotsData(1));
            // The duration passed in is that of SPS code 1, which is 15 per the test below.
            return Scheduling.ScheduleSelected(timeslots, patients, new[] { 7 }, modalities, 1, start, end, Scheduling.getDurationBySPS(1), 1, 1);
        }

        private static object[] Booking(DataRow sps)
        {
            return new[] { sps["PATIENT_PERSON_KEY"], sps["MODALITY_KEY"], sps["START_TIME"], sps["LAST_NAME"] };
        }

        [Fact]
        public void TheDurationOfAnSpsCodeAndZeroForAnUnknownOne()
        {
            Assert.Equal(15m, Scheduling.getDurationBySPS(1));
            // An unknown code gives 0 instead of an error.
            Assert.Equal(0m, Scheduling.getDurationBySPS(9));
        }

        [Fact]
        public void TheUnscheduledPatientsOfAGroupStartUnchecked()
        {
            int vipCount;
            DataTable patients = Scheduling.getUnscheduledPatientsByScreenGroup(1, out vipCount, "V_UNSCHEDULED");
            Assert.Equal(new[] { 1m, 2m }, Keys(patients, "PATIENT_PERSON_KEY"));
            Assert.Equal(1, vipCount);
            Assert.Equal("#", patients.Columns[0].ColumnName);
            // Every row's Checked value starts as false.
            Assert.All(patients.Rows.Cast<DataRow>(), row => Assert.Equal(false, row["Checked"]));
        }

        [Fact]
        public void TheProceduresGridLeavesOutInactiveCodesAndCodesWithoutAnActiveDefaultPlan()
        {
            // Codes are passed as one semicolon-separated string, and of 1, 2 and 3 only code 1 is
            // kept.
            Assert.Equal(new[] { 1m }, Keys(Scheduling.getProceduresData("1;2;3"), "SPS_CODE_KEY"));
        }

        [Fact]
        public void TheModalitiesGridLeavesOutInactiveAndClosedModalities()
        {
            DataTable modalities = Scheduling.getModalitiesData(1);
            Assert.Equal(new[] { 1m, 2m }, Keys(modalities, "MODALITY_KEY"));
            // Location joins three names with slashes, and the first row starts checked.
            Assert.Equal("City Hospital/Imaging/BREAST", modalities.Rows[0]["Location"]);
            Assert.Equal(true, modalities.Rows[0]["Checked"]);
        }

        [Fact]
        public void TheDefaultTimeslotsAreMovedOntoToday()
        {
            MammoDefaultTimeslot.MAMMO_DEFAULT_TIMESLOTDataTable timeslots = Scheduling.getDefaultTimeslotsData(1);
            // The stored times keep their hour while the date becomes today, giving 8:00 and
            // 13:00.
            Assert.Equal(new[] { DateTime.Today.AddHours(8), DateTime.Today.AddHours(13) }, timeslots.Cast<MammoDefaultTimeslot.MAMMO_DEFAULT_TIMESLOTRow>().Select(row => row.FROM_TIME));
        }

        [Fact]
        public void ChosenPatientsAreBookedIntoFreeSlotsAndSavedAsABatch()
        {
            // Two patients over two modalities within one day are both booked, so Schedule returns
            // 2 and the save yields two results.
            Assert.Equal(2m, Schedule(new List<decimal> { 1, 2 }, new List<decimal> { 1, 2 }, Day, Day.AddDays(1)));
            Assert.Equal(2, Scheduling.SaveMammoMassSearchResults(1, 1).Length);

            int vipCount;
            Assert.Empty(Scheduling.getUnscheduledPatientsByScreenGroup(1, out vipCount, "V").Rows);
            DataRow group = Service<IAdminGroupsService>().ActiveMassSchedulingGroupsDataSet(1).Tables[0].Select("MM_SCREEN_GROUP_KEY = 1")[0];
            // Group 1 then shows 0 unscheduled and 3 scheduled, a total that includes patient 4's
            // booking from the sample batch.
            Assert.Equal(new object[] { 0m, 3m }, new[] { group["NOT_SCHEDULED"], group["SCHEDULED_TOTALSTATUS"] });
            IGroupBatchData batches = Service<IGroupBatchData>();
            // The new batch gets key 2, after sample batch 1, and records the signed-in user and a
            // patient count of 2.
            DataRow batch = batches.GetMammoGroupBatchData(1).Tables[0].Rows.Find(2m);
            Assert.Equal(new object[] { "jdoe", 2m }, new[] { batch["CREATED_BY"], batch["PATIENT_COUNT"] });
            // Modality 1 is already taken at 8:00, so patient 1 goes to modality 2 at 8:00 and
            // patient 2 to modality 1 at 8:15, one 15-minute duration later.
            Assert.Equal(new[] { new object[] { 1m, 2m, Day.AddHours(8), "Levi" }, new object[] { 2m, 1m, Day.AddHours(8.25), "Cohen" } },
                batches.GetGroupBatchDetails(2).Rows.Cast<DataRow>().Select(Booking));
        }

        [Fact]
        public void ATakenSlotIsSkippedAndPatientsBeyondTheFreeSlotsAreLeftOut()
        {
            // Modality 1 from 8:00 to 8:30 has room for two 15-minute slots, but 8:00 is held by
            // patient 4; patient 1 takes 8:15, patient 2 gets no slot, and Schedule returns 1.
            Assert.Equal(1m, Schedule(new List<decimal> { 1, 2 }, new List<decimal> { 1 }, Day.AddHours(8), Day.AddHours(8.5)));
            Scheduling.SaveMammoMassSearchResults(1, 1);
            Assert.Equal(new[] { new object[] { 1m, 1m, Day.AddHours(8.25), "Levi" } },
                Service<IGroupBatchData>().GetGroupBatchDetails(2).Rows.Cast<DataRow>().Select(Booking));
        }

        [Fact]
        public void AGroupsBatchesTheirDetailsAndTheUsers()
        {
            IGroupBatchData batches = Service<IGroupBatchData>();
            Assert.Equal(new[] { 1m }, Keys(batches.GetMammoGroupBatchData(1).Tables[0], "MM_SCREEN_GRP_BATCH_KEY"));
            // Sample batch 1 holds one booking: patient 4 on modality 1 at 8:00.
            Assert.Equal(new object[] { 4m, 1m, Day.AddHours(8), "Roth" }, Booking(batches.GetGroupBatchDetails(1).Rows.Cast<DataRow>().Single()));
            Assert.Equal(2, batches.GetAppUserLookup().Tables[0].Rows.Count);
        }

        [Fact]
        public void APatientsDetails()
        {
            Assert.Equal("Cohen", Scheduling.getPatientDetails(2).Tables["PERSON"].Rows.Cast<DataRow>().Single()["LAST_NAME"]);
        }

        [Fact]
        public void APatientIsRemovedFromAGroup()
        {
            // This call removes patient 2 from group 1, so keys 1 and 4 remain.
            Scheduling.RemovePatientFromScreeningGroup(2, 1);
            Assert.Equal(new[] { 1m, 4m }, Keys(Service<IFilterData>().GetPatientsByScreenGroup(1).MM_SCREEN_GRP_X_PATIENT, "PATIENT_PERSON_KEY"));
        }
    }
}
