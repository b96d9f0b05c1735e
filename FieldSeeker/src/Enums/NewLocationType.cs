
/*
 * Location kinds numbered 0 to 23 without gaps, so an unset value reads as PointLocation.
 */
namespace FieldSeeker.Enums
{
    public enum NewLocationType
    {
        PointLocation = 0,
        LineLocation = 1,
        PolygonLocation = 2,
        TrapLocation = 3,
        LandingCountLocation = 4,
        SampleLocation = 5,
        StormDrainLocation = 6,
        ServiceRequestLocation = 7,
        PTALocation = 8,
        BarrierLocation = 9,
        ULVLocation =10 ,
        QALarvCount=11,
        QAProductObservation=12,
        SiteVisitSampleList=13,
        SiteVisitList=14,
        SiteVisitTreatmentList=15,
        ActivitiesTime=16,
        RestrictedArea=17 ,
        /// <summary>
        /// NonFieldseekerLayer is 18 here but 7 in ActivityHistoryType and 48 in LayerEnum, so
        /// these enums cannot be cast into one another.
        /// </summary>
        NonFieldseekerLayer = 18,
        TreatmentLine = 19,
        WetlandsLine = 20,
        TreatmentArea = 21,
        RodentLocation = 22,
             RodentInspection = 23
      };
}
