namespace MileLia.Model
{
    using SQLite;

    /// <summary>
    /// The signed-in help-desk user kept in the local SQLite table; id is the service's user id.
    /// </summary>
    public class UserDataModel
    {
        [PrimaryKey]
        public long id { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public string Name { get; set; }
        public long Orgid { get; set; }
        public bool isLoggedIn { get; set; }
    }
}
