/*
 * Entity holding an Id and nine string values, Data1 through Data9, with no validation attributes,
 * so each can be set or left empty on its own.
 */
namespace GARBEMEX.Models.SmartTaskData
{
    public class ScriptParameter
    {
        public int Id { get; set; }

        public string Data1 { get; set; }

        public string Data2 { get; set; }

        public string Data3 { get; set; }

        public string Data4 { get; set; }

        public string Data5 { get; set; }

        public string Data6 { get; set; }

        public string Data7 { get; set; }

        public string Data8 { get; set; }

        public string Data9 { get; set; }
    }
}
