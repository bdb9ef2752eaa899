using System;
using System.IO;
using WELLEVIO;
using Xunit;

public class SaveDataTests
{
    [Fact]
    public void SavedProgressLoadsBack()
    {
        var home = Path.Combine(Path.GetTempPath(), "wellevio-save-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        var oldHome = Environment.GetEnvironmentVariable("HOME");
        Environment.SetEnvironmentVariable("HOME", home);
        try
        {
            Assert.False(SaveData.Exists());
            var save = new SaveData();
            save.level = 4;
            save.language = "fr";
            save.levelProgress[3].locked = false;
            save.levelProgress[3].score = 750;
            save.characterProgress[1].progressIndices[2] = 5;
            save.SaveGame();

            Assert.True(SaveData.Exists());
            var loaded = SaveData.LoadGame();
            Assert.Equal(4, loaded.level);
            Assert.Equal("fr", loaded.language);
            Assert.False(loaded.levelProgress[3].locked);
            Assert.Equal(750, loaded.levelProgress[3].score);
            Assert.Equal(5, loaded.characterProgress[1].progressIndices[2]);
        }
        finally
        {
            Environment.SetEnvironmentVariable("HOME", oldHome);
            Directory.Delete(home, true);
        }
    }
}
