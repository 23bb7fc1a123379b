/*
 * SQLite table row for a model number. Id is assigned on insert.
 */
using SQLite;
namespace MileLia.Model
{
    public class ToolModelNumber
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string ModelNumber { get; set; }
    }
}
