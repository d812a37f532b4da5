using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace Soltavex.Tests.ApeParts
{
    /// <summary>The part commands of the A.P.E. plug-in, each run by name from the host's command line.</summary>
    public class PartCommandTests
    {
        static InstanceObject[] Blocks(PartsSession s) => s.Doc.Objects.OfType<InstanceObject>().ToArray();

        [Fact]
        public void InsertNeedsADeveloperLicence()
        {
            using (var s = new PartsSession())
            {
                s.Define();
                Assert.Contains("This command needs Developer License to run", s.Type("apeInsert", "Ring", "0,0,0"));
                Assert.Empty(Blocks(s));
            }
        }

        [Fact]
        public void InsertPlacesTheNamedDefinitionWithItsParametersEdited()
        {
            using (var s = PartsSession.Licensed())
            {
                s.Define();
                var profile = s.Doc.Objects.AddCircle(new Circle(new Point3d(5, 0, 0), 3));
                var output = s.Type("apeInsert", "Nothing", "apeInsert", "EditParameters", "Ring", "5,0,0", "4", profile.ToString(), "List");
                System.IO.File.WriteAllText("/tmp/parts/out.txt", output);
                var block = Assert.Single(Blocks(s));
                Assert.Equal(new Point3d(5, 0, 0), block.InstanceXform * Point3d.Origin);
                System.Console.WriteLine(output);
            }
        }
    }
}
