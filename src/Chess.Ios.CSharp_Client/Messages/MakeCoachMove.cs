/*
 * Carries a coaching ID, a selected link, a nextMove string and three flags (isNewVariation,
 * beforeAnnotation, updateStudents), with MAKE_COACH_MOVE passed to the base constructor.
 */
namespace Messages
{
    public class MakeCoachMove : BaseMessage
    {
        public long coachingID { get; set; }

        public string selectedLink { get; set; }
        public string nextMove { get; set; }
        public bool isNewVariation { get; set; }
        public bool beforeAnnotation { get; set; }
        public bool updateStudents { get; set; }

        public MakeCoachMove() : base(-1, 1, "", MessageType.MAKE_COACH_MOVE)
        {
        }

    }
}
