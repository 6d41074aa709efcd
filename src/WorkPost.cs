/*
 * Declares an empty class with only a parameterless constructor and no members.
 */
namespace CommonFunc
{
    public class WorkPost
    {
        public WorkPost()
        { }

        
    }


}
