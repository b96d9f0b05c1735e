/*
 * Layer numbers set explicitly and internal to the assembly; the range has gaps at 9 to 11, 29,
 * 38, 39 and 42 to 44.
 */
namespace FieldSeeker.Enums
{
    internal enum LayerEnum
    {
        FieldScoutingLog = 0,
        StormDrain = 1,
        QALarvCount = 2,
        QAMosquitoInspection = 3,
        QAProductObservation = 4,
        HabitatRelate = 5,
        TimeCard = 6,
        ContainerRelate = 7,
        Tracklog = 8,
        ServiceRequest = 12,
        SampleLocation = 13,
        TrapLocation = 14,
        LandingCountLocation = 15,
        PointLocation = 16,
        InspectionSample = 17,
        InspectionSampleDetail = 18,
        LandingCount = 19,
        MosquitoInspection = 20,
        SampleCollection = 21,
        TrapData = 22,
        Treatment = 23,
        BarrierSpray = 24,
        BarrierSprayRoute = 25,
        LineLocation = 26,
        ULVSprayRoute = 27,
        ULVSpray = 28,
        ProposedTreatmentArea = 30,
        PolygonLocation = 31,
        OfflineMapAreas = 32,
        Zones2 = 33,
        Zones = 34,
        LocationAddress = 35,
        FieldSeekerConfig = 36,
        FIELDSEEKERLOG = 37,
        MeasurementConversions = 40,
        MeasurementUnits = 41,
        ProductInventory = 46,
        /// <summary>
        /// Product is 45 yet listed after 46, and Technician 50 comes before 47, so declaration
        /// order is not numeric order; Enum.GetValues returns members sorted by value.
        /// </summary>
        Product = 45,
        Technician = 50,
        ProductInventoryTransactions = 47,
        NonFieldseekerLayer = 48,
        RodentLocation = 49,
        RodentInspection = 51
    }
}
