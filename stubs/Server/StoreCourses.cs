// Part of the stand-in for the app's web API: the data of the course routes (levels, unlocks, exchange
// codes, the children's progress).
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    public sealed partial class Store
    {
        // The levels of each course type, with the theme whose cover the AR game menu shows.
        public List<CourseLevel> CourseLevels { get; set; } = new List<CourseLevel>();

        // Exchange codes not yet used. The seed has none: a paid course stays locked unless a test adds a code here.
        public List<ExchangeCode> ExchangeCodes { get; set; } = new List<ExchangeCode>();

        // The course tasks the children finished (CompleteType 0/1/2: the animation, the review, the tutorial or AR).
        public List<CourseTask> CourseTasks { get; set; } = new List<CourseTask>();

        // A course is open to a child when its level is unlocked for the child, or the course alone is.
        public bool Unlocked(int infantId, Course c)
        {
            return Unlocks.Any(u => u.InfantId == infantId && u.CourseType == c.CourseType && u.Level == c.Levels && (u.CourseId == 0 || u.CourseId == c.Id));
        }

        // Uses an exchange code (of one course, or of a level when that is given): the child gets what it unlocks.
        public ExchangeCode Redeem(int infantId, string code, int courseType = -1, int level = 0)
        {
            ExchangeCode found = ExchangeCodes.FirstOrDefault(e => e.Code.ToLower() == (code ?? "").Trim().ToLower()
                && (courseType < 0 || (e.CourseId == 0 && e.CourseType == courseType && e.Level == level)));
            if (found != null && Infant(infantId) != null)
            {
                Course c = Courses.FirstOrDefault(x => x.Id == found.CourseId);
                ExchangeCodes.Remove(found);
                Unlocks.Add(new Unlock { InfantId = infantId, CourseType = c?.CourseType ?? found.CourseType, Level = c?.Levels ?? found.Level, CourseId = found.CourseId });
                return found;
            }
            return null;
        }
    }

    public sealed partial class Course
    {
        public string Introduce { get; set; }
        public string Advice { get; set; } // the parents' advice on the course's page
        public string CourseCode { get; set; } // the card's code and the AR files' name
        public string CourseGroup { get; set; }
        public int IsLib { get; set; }
        public ShowMode ARShowMode { get; set; } = new ShowMode();
    }

    // What a course's interactive part is: Type 0 AR, 1 a game page (Content, relative to the server), 2 works shown.
    public sealed class ShowMode
    {
        public int Type { get; set; }
        public string Content { get; set; }
        public string Title { get; set; }
        public int? ScreenOrientation { get; set; }
    }

    public sealed partial class Unlock
    {
        public int CourseId { get; set; } // 0: the whole level
    }

    public sealed partial class Infant
    {
        public int LastCourseId { get; set; } // the course whose page the child opened last
    }

    public sealed class CourseLevel
    {
        public int CourseType { get; set; }
        public int Level { get; set; }
        public int Theme { get; set; }
    }

    // Unlocks one course (CourseId), or else a level of a course type.
    public sealed class ExchangeCode
    {
        public string Code { get; set; }
        public int CourseType { get; set; }
        public int Level { get; set; }
        public int CourseId { get; set; }
    }

    public sealed class CourseTask
    {
        public int InfantId { get; set; }
        public int CourseId { get; set; }
        public int CompleteType { get; set; }
    }
}
