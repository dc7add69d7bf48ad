namespace Alsanor.Services.Core.Json2Sharp
{
    /// <summary>
    /// Body of the login, user creation and social association answers. current_user_fresh is
    /// only sent when a social id belongs to another user.
    /// </summary>
    public class SbsUserAnswer
    {
        public string user_id { get; set; }
        public bool current_user_fresh { get; set; }
    }
}
