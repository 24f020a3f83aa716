/*
 * Holds a task code with its status and stage as three strings.
 */
namespace CaldeRia.ClassLib
{
    public class RenderingProgressDetail
    {
        public string taskCode { get; set; }

        public string status { get; set; }

        public string stage { get; set; }
    }
}
