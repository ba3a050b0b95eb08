// Model size (job 11): which file GetModelSize measures, and how the view model formats and tiers a size.
using System;
using System.IO;
using RalveZo.Bento.ModelSize.Revit.Commands;
using RalveZo.Bento.ModelSize.UI.ViewModels;
using Xunit;

namespace Bento.Tests
{
    public class ModelSizeTests : IDisposable
    {
        /// <summary>
        /// A fresh folder for each test instance under the temp path, so runs and leftovers don't
        /// collide.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "bento-modelsize-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The collaboration cache file lies outside dir, so Dispose has to delete it separately.
        /// </summary>
        private string cacheFile;

        public ModelSizeTests() => Directory.CreateDirectory(dir);

        public void Dispose()
        {
            Directory.Delete(dir, true);
            if (cacheFile != null) File.Delete(cacheFile);
        }

        private static string MakeFile(string path, long bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // SetLength gives a file of the exact byte count without writing any data.
            using (var stream = File.Create(path)) stream.SetLength(bytes);
            return path;
        }

        [Theory]
        [InlineData("local", 1.5)]
        [InlineData("workshared", 2.5)]
        [InlineData("cloud", 3.5)]
        [InlineData("cloud workshared", 4.5)]
        public void GetModelSize_MeasuresTheModelsFile(string kind, double expectedMb)
        {
            var s = new TestSession();
            s.App.LoginUserId = "user42";
            Guid project = Guid.NewGuid(), model = Guid.NewGuid(), central = Guid.NewGuid();
            // 1,500,000 bytes reads as 1.5, so a megabyte here is 1,000,000 bytes.
            s.Doc.PathName = MakeFile(Path.Combine(dir, "local.rvt"), 1500000);
            // A workshared model is measured by its central file, 2.5, not by the local copy.
            if (kind.EndsWith("workshared")) s.Doc.SetWorkshared(MakeFile(Path.Combine(dir, "central.rvt"), 2500000), central);
            if (kind.StartsWith("cloud"))
            {
                s.Doc.SetCloudModel(project, model);
                // The cache path is built from the local app data folder, the Revit version
                // number, the login user and the project id. A cloud model's file is named by its
                // model id, and a cloud workshared one by its central id.
                string cache = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                    + "\\Autodesk\\Revit\\Autodesk Revit " + s.App.VersionNumber + "\\CollaborationCache\\user42\\" + project + "\\";
                cacheFile = MakeFile(cache + (kind == "cloud" ? model : central) + ".rvt", kind == "cloud" ? 3500000 : 4500000);
            }

            Assert.Equal(expectedMb, ModelSize.GetModelSize(s.Doc), 6);
        }

        [Theory]
        [InlineData("")]
        [InlineData("missing.rvt")]
        public void GetModelSize_UnsavedOrUnreadableIsZero(string file)
        {
            var s = new TestSession();
            // An empty path means the model was never saved, and a missing file can't be read;
            // both measure as 0.
            s.Doc.PathName = file == "" ? "" : Path.Combine(dir, file);

            Assert.Equal(0, ModelSize.GetModelSize(s.Doc));
        }

        /// <summary>
        /// 123456 MB divided by 1024 is 120.5625, shown as 120.56 GB, while 1024 MB still shows in
        /// MB. Each tier sets exactly one picture flag, and any tier above 0 marks the model large
        /// and doubles the window height from 250 to 500.
        /// </summary>
        [Theory]
        [InlineData(123456, "120.56", "GB", 4, "(What a chonker!)")]
        [InlineData(1024, "1024", "MB", 3, "(What a huge model!)")]
        [InlineData(150, "150", "MB", 1, "(Getting a tad big!)")]
        [InlineData(100, "100", "MB", 0, null)]
        public void ModelSizeViewModel_UnitAndTier(double mb, string size, string units, int picture, string message)
        {
            var vm = new ModelSizeViewModel("Tower", mb);

            Assert.Equal((size, units, message), (vm.ModelSize, vm.ModelSizeUnits, vm.LargeModelMessage));
            Assert.Equal(new[] { picture == 1, picture == 2, picture == 3, picture == 4 },
                new[] { vm.ShowFatCatGif1, vm.ShowFatCatGif2, vm.ShowFatCatGif3, vm.ShowFatCatGif4 });
            Assert.Equal((picture > 0, picture > 0 ? 500 : 250), (vm.IsLargeModel, vm.WindowHeight));
        }
    }
}
