/*
 * Handles the current user's own SQLite database at
 * persistentDataPath/User/<User_Name>/Data/Data.db, which holds saved plans (userplan) and named
 * modes (modelist). The static fields hold the session's user details: User_Name chooses the
 * database file on every call, and Brand scopes plan rows inside it. Each call opens and closes
 * its own connection from GetConnString, so reassigning User_Name moves all later calls to another
 * file. CreatUserSceneDataBase creates the folder, file and tables, and is needed before the other
 * calls for a new user.
 */
using System;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;
using UnityEngine;
using UnityEngine.UI;

public class UserDataHelper
{
    /// <summary>
    /// Default session values, used until other code assigns them. User_Name is read each time a
    /// path is built.
    /// </summary>
    public static string User_Name = "demo001";
    public static string Brand = "20";
    public static string Distribution = string.Empty;
    public static string UID = string.Empty;
    public static string Permissions = "1111";
    public static string Sex = string.Empty;
    public static string PeopleName = string.Empty;
    public static string PhoneNumber = string.Empty;
    public static string Role = "1";
    public static string Loginway = "1";
    public static DateTime ExpirationTime;
    public static string Brand_Name;

    public static string GetConnString()
    {
        // Built fresh on each call. Example: User_Name "demo001" gives
        // ".../User/demo001/Data/Data.db".
        return "data source=" + Application.persistentDataPath + "/User/" + User_Name + "/Data/Data.db";
    }
    public static bool ExecuteNonQuery(string strsq)
    {
        return ExecuteNonQuery(strsq, new SqliteParameter[0]);
    }

    /// <summary>
    /// Parameterised writes are private, so outside code can only pass plain SQL through the public
    /// overload.
    /// </summary>
    private static bool ExecuteNonQuery(string strsq, params SqliteParameter[] parameters)
    {
        SqliteConnection sqlConn = new SqliteConnection(GetConnString());
        try
        {
            sqlConn.Open();
            SqliteCommand cmdInsert = new SqliteCommand(strsq, sqlConn);
            foreach (SqliteParameter parameter in parameters)
            {
                cmdInsert.Parameters.Add(parameter);
            }
            cmdInsert.ExecuteNonQuery();//执行cmdInsert对象
            sqlConn.Close();
            return true;
        }
        catch
        {
            sqlConn.Close();
            return false;
        }
    }

    public static DataTable SelectDataBase(string sql)
    {
        return SelectDataBase(sql, new SqliteParameter[0]);
    }

    /// <summary>
    /// Copies all rows into a DataTable with string-typed columns. It returns null on any failure
    /// and an empty table when nothing matches.
    /// </summary>
    private static DataTable SelectDataBase(string sql, params SqliteParameter[] parameters)
    {
        SqliteConnection sqlConn = new SqliteConnection(GetConnString());
        try
        {
            sqlConn.Open();
            SqliteCommand cmdSelect = new SqliteCommand(sql, sqlConn);
            foreach (SqliteParameter parameter in parameters)
            {
                cmdSelect.Parameters.Add(parameter);
            }

            SqliteDataReader DataDataReader = cmdSelect.ExecuteReader();//查询，返回DataDataReader
            //填入数据表
            DataTable dt = new DataTable();

            for (int i = 0; i < DataDataReader.FieldCount; i++)
            {
                dt.Columns.Add(DataDataReader.GetName(i));
            }
            while (DataDataReader.Read())
            {
                DataRow row = dt.NewRow();
                for (int j = 0; j < DataDataReader.FieldCount; j++)
                {
                    row[j] = DataDataReader.GetValue(j);
                }

                dt.Rows.Add(row);
            }
            sqlConn.Close();
            return dt;
        }
        catch
        {
            sqlConn.Close();
            return null;
        }

    }

    /// <summary>
    /// 判断方案名是否已存在
    /// </summary>
    /// <param name="PlanName"></param>
    /// <returns></returns>
    public static bool SelectPlanByName(string PlanName)
    {
        // A plan name counts as taken only within the current Brand, so two brands in one file can
        // reuse a name.
        string strsql = "select id from userplan where plan_name=@plan_name and user_brand=@user_brand";
        using (SqliteConnection sqlConn = new SqliteConnection(GetConnString()))
        {
            sqlConn.Open();
            SqliteCommand cmdSelect = new SqliteCommand(strsql, sqlConn);
            cmdSelect.Parameters.Add(new SqliteParameter("@plan_name", PlanName));
            cmdSelect.Parameters.Add(new SqliteParameter("@user_brand", Brand));

            SqliteDataReader DataDataReader = cmdSelect.ExecuteReader();//查询，返回DataDataReader
            if (DataDataReader.Read())
            {
                sqlConn.Close();
                return true;
            }
            else
            {
                sqlConn.Close();
                return false;
            }
        }
    }

    /// <summary>
    /// 插入场景方案
    /// </summary>
    /// <param name="PlanName"></param>
    /// <param name="SceneNumber"></param>
    /// <param name="PlanTime"></param>
    /// <returns></returns>
    public static bool InsertPlan(string PlanName, string SceneNumber,string PlanTime)
    {
        // A duplicate name for this brand is not inserted or updated and still reports success.
        if (!SelectPlanByName(PlanName))
        {
            string sqlinsert = "insert into userplan (user_brand,plan_name,scene_number,plan_time) values ("
                               + "@user_brand,@plan_name,@scene_number,@plan_time)";
            return ExecuteNonQuery(sqlinsert,
                                   new SqliteParameter("@user_brand", Brand),
                                   new SqliteParameter("@plan_name", PlanName),
                                   new SqliteParameter("@scene_number", SceneNumber),
                                   new SqliteParameter("@plan_time", PlanTime));
        }
        else
        {
            return true;
        }
    }
    /// <summary>
    /// 删除场景方案
    /// </summary>
    /// <param name="PlanName"></param>
    /// <returns></returns>
    public static bool DeletePlan(string PlanName)
    {
        // Removes every plan with this name for the current Brand; it is true even when nothing
        // matched.
        string sqldele = "delete from userplan where plan_name=@plan_name and user_brand=@user_brand";
        return ExecuteNonQuery(sqldele,
                               new SqliteParameter("@plan_name", PlanName),
                               new SqliteParameter("@user_brand", Brand));
    }

    /// <summary>
    /// 获取场景方案
    /// </summary>
    /// <returns></returns>
    public static DataTable GetPlan()
    {
        // Highest id first, so plans come back in descending id order for the current Brand.
        string sqlselect = "select * from userplan where user_brand=@user_brand order by id desc";
        return SelectDataBase(sqlselect, new SqliteParameter("@user_brand", Brand));
    }

    /// <summary>
    /// 判断模板是否已存在
    /// </summary>
    /// <returns></returns>
    public static bool ExistsModeByName(string name)
    {
        // Matches on the name alone, across all mode types and brands.
        string strsql = "select * from modelist where mode_name=@mode_name";
        using (SqliteConnection sqlConn = new SqliteConnection(GetConnString()))
        {
            sqlConn.Open();
            SqliteCommand cmdSelect = new SqliteCommand(strsql, sqlConn);
            cmdSelect.Parameters.Add(new SqliteParameter("@mode_name", name));

            SqliteDataReader DataDataReader = cmdSelect.ExecuteReader();//查询，返回DataDataReader
            if (DataDataReader.Read())
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public static bool InsertMode(string Mode_Name, string Mode_Type)
    {
        // A name already present under any type is not inserted again, and the call still returns
        // true.
        if (!ExistsModeByName(Mode_Name))
        {
            string sqlinsert = "insert into modelist (mode_name,mode_type) values ("
                               + "@mode_name,@mode_type)";
            return ExecuteNonQuery(sqlinsert,
                                   new SqliteParameter("@mode_name", Mode_Name),
                                   new SqliteParameter("@mode_type", Mode_Type)); 
        }
        return true;
    }

    public static bool DeleteModeByName(string Mode_Name)
    {
        string sqldele = "delete from modelist where mode_name=@mode_name";
        return ExecuteNonQuery(sqldele, new SqliteParameter("@mode_name", Mode_Name));
    }


    public static DataTable SelectModeByType(string Mode_Type)
    {
        // Sorted by name within the requested type.
        string sqlselect = "select mode_name,mode_type from modelist where mode_type=@mode_type order by mode_name";
        return SelectDataBase(sqlselect, new SqliteParameter("@mode_type", Mode_Type));
    }

    public static int  GetModeSumByType(string Mode_Type)
    {
        string sqlselect = "select count(id) from modelist where mode_type=@mode_type";
        // count(id) always returns one row, 0 when no mode has that type. A failed query gives a
        // null table and makes this line throw.
        return int.Parse(SelectDataBase(sqlselect, new SqliteParameter("@mode_type", Mode_Type)).Rows[0][0].ToString());
    }
    /// <summary>
    /// 创建用户文件夹和数据库
    /// </summary>
    static public void CreatUserSceneDataBase()
    {
        try
        {
            Debug.Log("creatdata");
            // The folder and file are created only when missing, so an existing user database is
            // left as it is, with no version check.
            if (!Directory.Exists(Application.persistentDataPath + "/User/" + User_Name + "/Data"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/User/" + User_Name + "/Data");
            }
            string TheFile = Application.persistentDataPath + "/User/" + User_Name + "/Data/Data.db";
            if (!File.Exists(TheFile))
            {
                SqliteConnection.CreateFile(TheFile);
                SqliteConnectionStringBuilder connectionStringBuilder = new SqliteConnectionStringBuilder();
                connectionStringBuilder.DataSource = TheFile;

                string userplan = "DROP TABLE IF EXISTS [userplan];" +
                                  "CREATE TABLE [userplan]\r\n                                   " +
                                  "([id] INTEGER PRIMARY KEY,[user_brand] [text] NOT NULL,[plan_name] [text] NOT NULL,[scene_number] [text] NOT NULL,[plan_time] [text] NOT NULL)";
                string modelist = "DROP TABLE IF EXISTS [modelist];" +
                                  "CREATE TABLE [modelist]\r\n                                   " +
                                  "([id] INTEGER PRIMARY KEY,[mode_name] [text] NOT NULL,[mode_type] [text] NOT NULL)";


                // CreateTable opens its own connection and does not catch errors, so a failure
                // here reaches the catch below and is shown in a message box.
                CreateTable(userplan);
                CreateTable(modelist);
            }
        }
        catch(Exception ex)
        {
            UguiMessageBox.Show("提示", ex.Message, UguiMessageButtonStyle.Ok);                
        }
    }

    public static void CreateTable(string sql)
    {
        // Opens a connection for this one statement and closes it afterwards.
        SqliteConnection sqlConn = new SqliteConnection(GetConnString());
        sqlConn.Open();
        SqliteCommand cmdInsert = new SqliteCommand(sql, sqlConn);
        cmdInsert.ExecuteNonQuery();//执行cmdInsert对象
        sqlConn.Close();
    }
}
