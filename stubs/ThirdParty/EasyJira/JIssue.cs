// Stand-in for the EasyJira package (namespace UnrealByte.EasyJira): an issue to file and its type.
namespace UnrealByte.EasyJira
{
    public class JIssue
    {
        public string summary;
        public string description;
        public JIssueType issuetype;

        public JIssue(string summary, string description)
        {
            this.summary = summary;
            this.description = description;
        }
    }

    public class JIssueType
    {
        public int id;
        public string name;

        public JIssueType(int id)
        {
            this.id = id;
        }
    }
}
