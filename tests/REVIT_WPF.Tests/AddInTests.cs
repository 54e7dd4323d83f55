using System.IO;
using System.Linq;
using System.Resources;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace REVIT_WPF.Tests
{
    // App and MainWindow hold WPF types, which Mono can't load: these tests reach what loads.
    public class AddInTests
    {
        [Fact]
        public void CreateURL_builds_the_library_address_from_action_escaped_value_and_version()
        {
            Assert.Equal("http://library.example/similar?id=A%201%262&version=2024",
                Util.CreateURL("similar", "A 1&2", "2024"));
        }

        [Fact]
        public void Raising_the_string_handler_loads_the_family_named_after_the_file()
        {
            UIApplication uiapp = new UIApplication(new Application());
            Document doc = uiapp.OpenAndActivateDocument("Project1.rvt").Document;

            new EventHandlerWithStringArg().Raise(Path.Combine(Path.GetTempPath(), "Chair 01.rfa"));

            Assert.Equal(new[] { "Chair 01" },
                new FilteredElementCollector(doc).OfClass(typeof(Family)).Select(f => f.Name));
        }

        [Fact]
        public void Every_string_that_App_reads_is_in_the_resources()
        {
            ResourceManager res_mng = new ResourceManager(typeof(Util).Assembly.GetType("REVIT_WPF.Properties.Resources"));
            string[] keys = { "dalvovioTool", "properties", "propTool", "findSim", "findSimLog", "potTool",
                "oneObj", "allObj", "rplObj", "aboutUs", "help", "ctc", "fav", "favTool", "opn", "gen",
                "genTool", "bColl", "acc", "user", "userTool", "simNotFnd", "genNotFnd" };
            Assert.All(keys, key => Assert.False(string.IsNullOrEmpty(res_mng.GetString(key)), key));
        }
    }
}
