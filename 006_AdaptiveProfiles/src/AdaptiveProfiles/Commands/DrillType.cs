/*
 * Chooses how ProfilePreviewGenerator tracks holes: each hole on its own, one shared set, or a
 * row.
 */
namespace AdaptiveProfiles.Commands
{
    public enum DrillType
    {
        IndivudialDrills,
        DrillSet,
        DrillRow,
    }
}
