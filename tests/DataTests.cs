using System.IO;
using System.Linq;
using GartaLin.Classes;
using IniParser.Parser;
using Xunit;

namespace GartaLin.Tests
{
	// The rules the start rests on: config lookups, translations, profiles on disk.
	public class DataTests : GameTest
	{
		static IniSectionAccessor Section(string ini, string section)
		{
			return new IniSectionAccessor(new IniDataAcessor(new IniDataParser().Parse(ini)), section);
		}

		[Fact]
		public void ConfigLookupsGiveValuesDefaultsListsAndIncludes()
		{
			var s = Section("[base]\nspeed = 2.5\nname = raft\n[level_1]\ninclude = base\nworkers = 3\ngoal = a, b\ngoal_0 = c\nrequire = food:2, GOLD\nflag = 1\n", "level_1");
			Assert.Equal(3, s.GetInt("workers", 0));
			Assert.Equal(7, s.GetInt("missing", 7));
			Assert.Equal(2.5f, s.GetFloat("speed", 0f));
			Assert.Equal("raft", s.GetString("name", ""));
			Assert.True(s.GetBool("flag", false));
			Assert.Equal(new[] { "a", "b", "c" }, s.GetStringArray("goal"));
			Assert.Empty(s.GetStringArray("none"));
			var require = s.GetResources("require");
			Assert.Equal(new[] { Resource.eType.FOOD, Resource.eType.GOLD }, require.Select(r => r.Type).ToArray());
			Assert.Equal(new[] { 2, 1 }, require.Select(r => (int)r.Count));
			Assert.Equal(4, Section("", "nothing").GetInt("x", 4));
		}

		[Fact]
		public void TranslationsAreFoundByUpperCasedKeysAndExpandLineBreaks()
		{
			ConfigDatabase.GetProjectInstance();
			TranslationsDataBase.SelectLanguage("en");
			var dir = TranslationsDataBase.GetLocPath();
			File.WriteAllText(Path.Combine(dir, "zz_test.ini"), "TEST.TWO_LINES = first%nsecond/nthird\n");
			try
			{
				TranslationsDataBase.lang = null;
				TranslationsDataBase.SelectLanguage("en");
				Assert.Equal("first\nsecond\nthird", TR._("test.two_lines"));
				Assert.Equal("no.such.key", TR._("no.such.key"));
			}
			finally
			{
				File.Delete(Path.Combine(dir, "zz_test.ini"));
			}
		}

		[Fact]
		public void ProfilesAreSavedAndLoadedAgain()
		{
			var manager = UserProfileManager.GetInstance();
			manager.CreateProfile("Anna");
			manager.CreateProfile("Boris");
			manager.SelectProfile(manager.GetProfile("boris"));
			manager.GetCurrentProfile().SetGameMode(eGameMode.CHALLENGE);
			manager.Save();
			Assert.True(File.Exists(UserProfileManager.GetSaveDirectory() + "profiles.dat"));
			Assert.True(File.Exists(manager.GetProfile("Anna").GetDirectory() + "profile.dat"));

			UserProfileManager.instance = null;
			var loaded = UserProfileManager.GetInstance();
			Assert.NotSame(manager, loaded);
			Assert.Equal(new[] { "Anna", "Boris" }, loaded.profiles.Select(p => p.name));
			Assert.Equal("Boris", loaded.GetCurrentProfile().name);
			Assert.Equal(eGameMode.CHALLENGE, loaded.GetCurrentProfile().GetGameMode());

			loaded.RemoveProfile(0);
			UserProfileManager.instance = null;
			Assert.Equal(new[] { "Boris" }, UserProfileManager.GetInstance().profiles.Select(p => p.name));
		}
	}
}
