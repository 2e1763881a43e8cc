/*
 * Checks the local SQLite databases through DataHelper and UserDataHelper: the user rows of the
 * shared scene database and its rebuild when the stored dbversion differs from 1.2, and the user
 * database's plans and templates. Each test resets the engine host and creates the database it
 * uses first, so neither test relies on the other having run.
 */
using System.IO;
using Mono.Data.Sqlite;
using UnityEngine;
using Xunit;

// Job: local databases — the shared scene database and the user's plans and templates.
[Collection("app")]
public class DatabaseTests
{
    [Fact]
    public void SharedDatabaseIsRebuiltWhenItsVersionIsNot12()
    {
        EngineHost.Reset();
        DataHelper.CreateAllSceneDataBase();
        Assert.True(DataHelper.SetUserInformation("demo001", "20", "1111", "2099-01-01", "1", "", ""));
        Assert.Equal("1", DataHelper.GetRole("demo001"));
        Assert.Equal("1111", DataHelper.GetPermissions("demo001"));
        Assert.Equal("2099-01-01", DataHelper.GetExptime("demo001"));
        Assert.Equal(new[] { "20", "" }, DataHelper.GetBrand("demo001"));
        // A user with no row gives null rather than an empty array.
        Assert.Null(DataHelper.GetBrand("nobody"));
        // Marking the stored version 1.1 makes the next CreateAllSceneDataBase treat the database
        // as outdated; afterwards the version reads 1.2 and the user row written above is gone
        // from userbrand.
        Assert.True(DataHelper.ExecuteNonQuery("update dbversion set version=@version where id=@id", new SqliteParameter("@version", "1.1"), new SqliteParameter("@id", 1)));
        DataHelper.CreateAllSceneDataBase();
        Assert.Equal("1.2", DataHelper.SelectDataBase("select version from dbversion where id=@id", new SqliteParameter("@id", 1)).Rows[0][0].ToString());
        Assert.Equal(0, DataHelper.SelectDataBase("select * from userbrand").Rows.Count);
    }

    [Fact]
    public void PlansAndTemplatesOfTheUser()
    {
        EngineHost.Reset();
        UserDataHelper.CreatUserSceneDataBase();
        Assert.True(UserDataHelper.InsertPlan("p-db-1", "A01", "2026-12-01 10:00"));
        Assert.True(UserDataHelper.InsertPlan("p-db-2", "A02", "2026-12-02 10:00"));
        Assert.True(UserDataHelper.SelectPlanByName("p-db-1"));
        // With p-db-1 and p-db-2 inserted in that order, GetPlan's first row being p-db-2 pins the
        // order GetPlan returns.
        Assert.Equal("p-db-2", UserDataHelper.GetPlan().Rows[0]["plan_name"].ToString());
        Assert.True(UserDataHelper.DeletePlan("p-db-1"));
        Assert.False(UserDataHelper.SelectPlanByName("p-db-1"));
        Assert.True(UserDataHelper.InsertMode("m1", "ZDYHP"));
        Assert.True(UserDataHelper.ExistsModeByName("m1"));
        // One template inserted of type ZDYHP gives a count of 1 for that type.
        Assert.Equal(1, UserDataHelper.GetModeSumByType("ZDYHP"));
        Assert.True(UserDataHelper.DeleteModeByName("m1"));
        Assert.Equal(0, UserDataHelper.SelectModeByType("ZDYHP").Rows.Count);
    }
}
