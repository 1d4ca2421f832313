// Stand-in for the system's sign-in context: the shell sets the signed-in user here at sign-in.
namespace Velneto.RISr2.r2Common.Utils
{
    public class UserContext
    {
        private static readonly UserContext instance = new UserContext();

        public static UserContext getInstance()
        {
            return instance;
        }

        public string userID;

        public decimal DefaultModalityScheduleGroupKey;
    }
}
