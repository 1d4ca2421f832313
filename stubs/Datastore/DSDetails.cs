// Part of the stand-in for the system's data store: the schemas of its data sets.
namespace Velneto.RISr2.Datastore
{
    public static class DSDetails
    {
        public static readonly WebReference.Modality Modality = new WebReference.Modality();
    }
}
