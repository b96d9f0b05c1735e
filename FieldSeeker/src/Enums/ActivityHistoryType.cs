/*
 * Activity history kinds numbered 1 to 10, so the default value 0 names none of them.
 */
namespace FieldSeeker.Enums
{
    public enum ActivityHistoryType
    {
        BarrierTreatment = 1,
        LandingCount = 2,
        PointLinePolygon = 3,
        SampleActivity = 4,
        TrapData = 5,
        ULVTreatmentHistory = 6,
        NonFieldseekerLayer = 7,
        ServiceRequest = 8,
        StormDrain=9,
        RodentLocation = 10
    };
}
