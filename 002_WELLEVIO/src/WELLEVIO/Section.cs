/*
 * Base for track section generators: it holds the section's start index, length, world, track and
 * seed for subclasses to populate.
 */
namespace WELLEVIO
{
    public class Section
    {
        protected int startIndex;
        protected int length;
        protected RaceWorld world;
        protected Track track;
        protected Seed seed;

        public Section(int startIndex, int length, RaceWorld world, Track track, Seed seed)
        {
            this.startIndex = startIndex;
            this.length = length;
            this.world = world;
            this.track = track;
            this.seed = seed;
        }

        public virtual void Create()
        {
            
        }

        /// <summary>
        /// By default every placement is accepted; subclasses reject based on the section index or
        /// the previous section type.
        /// </summary>
        public virtual bool IsValid(int sectionIndex, string lastSectionType)
        {
            return true;
        }
    }
}
