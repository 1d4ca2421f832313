// Part of the stand-in for the system's data store: the server's mass scheduling, which books a
// group's patients into free modality slots and saves them as one batch of the group.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Velneto.RISr2.r2Common.Utils;

namespace Velneto.RISr2.Datastore.WebReference
{
    public partial class ServiceWse
    {
        /// <summary>
        /// Books the patients, in the order given, into the free slots: each day from start to
        /// end, each default time slot of that day, each slot of the duration in it that lies
        /// within start and end, each modality in turn. A slot is free when it overlaps no SPS of
        /// its modality, stored or proposed here. A patient left without a free slot is left out.
        /// </summary>
        public DataSetContainer GetMammoMassSearchResults(decimal[] patients, int[] indications, MammoDefaultTimeslot timeslots,
            decimal[] modalities, SPSDetail spsDetail, DateTime start, DateTime end, decimal duration,
            decimal screenGroupKey, decimal screeningGroupTypeKey)
        {
            SPSDetail result = new SPSDetail();
            TimeSpan length = TimeSpan.FromMinutes((double)duration);
            List<DataRow> taken = Rows("SPS").ToList();
            int booked = 0;
            for (DateTime day = start.Date; day <= end.Date; day = day.AddDays(1))
            {
                foreach (MammoDefaultTimeslot.MAMMO_DEFAULT_TIMESLOTRow window in timeslots.MAMMO_DEFAULT_TIMESLOT)
                {
                    for (DateTime slot = day + window.FROM_TIME.TimeOfDay; slot + length <= day + window.TO_TIME.TimeOfDay; slot += length)
                    {
                        foreach (decimal modality in modalities)
                        {
                            if (booked < patients.Length && slot >= start && slot + length <= end
                                && !taken.Any(sps => Equals(sps["MODALITY_KEY"], modality) && (DateTime)sps["START_TIME"] < slot + length
                                    && slot < (DateTime)sps["START_TIME"] + TimeSpan.FromMinutes((double)(decimal)sps["DURATION"])))
                            {
                                DataRow rp = result.REQUESTED_PROCEDURE.Rows.Add(null, spsDetail.REQUESTED_PROCEDURE.Rows[0]["RP_CODE_KEY"],
                                    patients[booked], string.Join(",", indications));
                                taken.Add(result.SPS.Rows.Add(null, spsDetail.SPS.Rows[0]["SPS_CODE_KEY"], patients[booked], modality, slot,
                                    duration, null, rp["REQUESTED_PROCEDURE_ID"], null));
                                booked++;
                            }
                        }
                    }
                }
            }
            result.AcceptChanges();
            return new DataSetContainer { spsDetail = result };
        }

        /// <summary>
        /// Stores the found SPS and their requested procedures under new ids with the SCHEDULED
        /// status as one batch of the group, sets each booked patient's SPS_ID in the group, and
        /// returns the new SPS ids.
        /// </summary>
        public decimal[] SaveMammoMassSearchResults(DataSetContainer results, decimal screenGroupKey, decimal screeningGroupTypeKey)
        {
            object scheduled = Rows("STATUS").First(status => Equals(status["CODE"], "SCHEDULED"))["STATUS_KEY"];
            DataRow batch = Insert(db.Tables["MM_SCREEN_GRP_BATCH"], new object[] { null, screenGroupKey, UserContext.getInstance().userID,
                DateTime.Now, results.spsDetail.SPS.Count });
            List<decimal> ids = new List<decimal>();
            foreach (DataRow found in results.spsDetail.SPS.Rows)
            {
                DataRow rp = Insert(db.Tables["REQUESTED_PROCEDURE"],
                    results.spsDetail.REQUESTED_PROCEDURE.Rows.Find(found["REQUESTED_PROCEDURE_ID"]).ItemArray);
                DataRow sps = Insert(db.Tables["SPS"], found.ItemArray);
                sps["STATUS_KEY"] = scheduled;
                sps["REQUESTED_PROCEDURE_ID"] = rp[0];
                sps["MM_SCREEN_GRP_BATCH_KEY"] = batch[0];
                Links(screenGroupKey).First(link => link.IsNull("SPS_ID") && Equals(link["PATIENT_PERSON_KEY"], found["PATIENT_PERSON_KEY"]))["SPS_ID"] = sps[0];
                ids.Add((decimal)sps[0]);
            }
            db.AcceptChanges();
            return ids.ToArray();
        }
    }
}
