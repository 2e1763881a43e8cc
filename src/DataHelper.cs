/*
 * Reads and writes the shared SQLite database at persistentDataPath/Data/Data.db, which holds the
 * scenelist, userbrand and dbversion tables. Instances open one connection in the constructor and
 * reuse it across calls. ExecuteDataBase closes and disposes that connection, and
 * ExecuteNonQueryInit does the same unless told not to, so an instance lasts only until its first
 * closing call, and calls that leave it open need a later Close. Static methods instead open a
 * fresh connection from Strcn on every call. Query results are copied row by row into a DataTable
 * whose columns have the default string type, and failures are turned into null or false;
 * CreateAllSceneDataBase sets the path and builds or rebuilds the tables, so it has to run before
 * the rest.
 */
using System;
using System.Data;
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using Mono.Data.Sqlite;
using System.IO;

public class DataHelper
{
    /// <summary>
    /// Built from Strcn when each instance is created, so an instance uses whatever path Strcn held
    /// at that moment.
    /// </summary>
    public SqliteConnection SqlConn = new SqliteConnection(Strcn);
    public static string Strcn = "data source=" + Application.persistentDataPath + "/Data/Data.db";
    public static void SetConnString()
    {
        // Recomputes the path from Application.persistentDataPath; CreateAllSceneDataBase calls
        // this first.
        Strcn = "data source=" + Application.persistentDataPath + "/Data/Data.db";
    }

    public DataHelper()
    {
        // The connection is open from construction on, so every instance must end with a closing
        // call or Close.
        SqlConn.Open();
    }

    /// <summary>
    /// 关闭数据库
    /// </summary>
    public void Close()
    {
        // Needed after calls that leave the connection open: ExistsScene, InsertScene,
        // UpdateSceneClick, and the not-found paths of the user lookups.
        SqlConn.Close();
        SqlConn.Dispose();
    }

    /// <summary>
    /// 执行SQL语句
    /// </summary>
    /// <param name="sql"></param>
    /// <returns></returns>
    public DataTable ExecuteDataBase(string sql)
    {
        return ExecuteDataBase(sql, new SqliteParameter[0]);
    }

    /// <summary>
    /// Reads every row into memory. Columns are added by name only, so they are string-typed and
    /// callers read values with ToString(). When there are no rows, the table still has its columns
    /// and zero rows.
    /// </summary>
    private DataTable ExecuteDataBase(string sql, params SqliteParameter[] parameters)
    {
        try
        {
            SqliteCommand cmdSelect = new SqliteCommand(sql, SqlConn);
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
            //关闭、释放资源        
            cmdSelect.Dispose();
            DataDataReader.Close();
            // The instance's connection is closed and disposed here even on success, so this must
            // be the last call made on the instance.
            SqlConn.Close();
            SqlConn.Dispose();
            return dt;
        }
        catch
        {
            SqlConn.Close();
            SqlConn.Dispose();
            // Any failure, such as bad SQL or a missing table, yields null rather than an
            // exception.
            return null;
        }
    }

    /// <summary>
    /// 执行查询数据库语句
    /// </summary>
    /// <param name="strsq"></param>
    /// <returns></returns>
    public bool ExecuteNonQueryInit(string strsq, bool IsCloseConn = true)
    {
        // Closes the connection by default. Passing false keeps it open, so several writes can
        // share one instance before Close.
        return ExecuteNonQueryInit(strsq, IsCloseConn, new SqliteParameter[0]);
    }

    private bool ExecuteNonQueryInit(string strsq, bool IsCloseConn, params SqliteParameter[] parameters)
    {
        try
        {
            SqliteCommand cmdInsert = new SqliteCommand(strsq, SqlConn);
            foreach (SqliteParameter parameter in parameters)
            {
                cmdInsert.Parameters.Add(parameter);
            }
            cmdInsert.ExecuteNonQuery();//执行cmdInsert对象
            if (IsCloseConn)
            {
                SqlConn.Close();
                SqlConn.Dispose();
            }
            // Returns true once the statement runs, whether or not any row was affected.
            return true;
        }
        catch
        {
            if (IsCloseConn)
            {
                SqlConn.Close();
                SqlConn.Dispose();
            }
            return false;
        }
    }

    /// <summary>
    /// Scene表
    /// </summary>
    /// <param name="ID"></param>
    /// <param name="Scene_Number"></param>
    /// <param name="Scene_Image"></param>
    /// <param name="Scene_Version"></param>
    /// <param name="Scene_Text"></param>
    /// <param name="Function_Space"></param>
    /// <param name="Space_Style"></param>
    /// <param name="Product_Cate"></param>
    /// <param name="Scene_Url"></param>
    /// <param name="Scene_Path"></param>
    /// <param name="Scene_Istour"></param>
    /// <param name="Scene_ClickSum"></param>
    /// <param name="Scene_Area"></param>
    /// <param name="Scene_Type"></param>
    /// <returns></returns>
    public bool InsertScene(string ID, string Scene_Number, string Scene_Image, string Scene_Version,
                            string Scene_Text, string Function_Space, string Space_Style, string Product_Cate,
        string Scene_Url, string Scene_Path, string Scene_Istour, string Scene_ClickSum, string Scene_Area, string Scene_Type)
    {
        // Existence is checked on the same open connection. A duplicate id is not updated and
        // still reports success.
        if (!ExistsScene(ID))
        {
            string sqlinsert = "insert into scenelist (id,scene_number,scene_image,scene_version,scene_text,function_space,space_style,product_cate,scene_url,scene_path,scene_istour,scene_clicksum,scene_area,scene_free) values (" +
                               "@id,@scene_number,@scene_image,@scene_version,@scene_text,@function_space,@space_style,@product_cate," +
                               "@scene_url,@scene_path,@scene_istour,@scene_clicksum,@scene_area,@scene_free)";
            // Passes false so the connection stays open, letting a caller insert many scenes on
            // one instance and then call Close. Scene_Type is stored in the scene_free column.
            return ExecuteNonQueryInit(sqlinsert, false,
                                       new SqliteParameter("@id", ID),
                                       new SqliteParameter("@scene_number", Scene_Number),
                                       new SqliteParameter("@scene_image", Scene_Image),
                                       new SqliteParameter("@scene_version", Scene_Version),
                                       new SqliteParameter("@scene_text", Scene_Text),
                                       new SqliteParameter("@function_space", Function_Space),
                                       new SqliteParameter("@space_style", Space_Style),
                                       new SqliteParameter("@product_cate", Product_Cate),
                                       new SqliteParameter("@scene_url", Scene_Url),
                                       new SqliteParameter("@scene_path", Scene_Path),
                                       new SqliteParameter("@scene_istour", Scene_Istour),
                                       new SqliteParameter("@scene_clicksum", Scene_ClickSum),
                                       new SqliteParameter("@scene_area", Scene_Area),
                                       new SqliteParameter("@scene_free", Scene_Type));
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// 判断场景是否已存在,已存在true,不存在false
    /// </summary>
    /// <param name="SceneId"></param>
    /// <returns></returns>
    public bool ExistsScene(string SceneId)
    {
        string strsql = "select id from scenelist where id=@id";
        SqliteCommand cmdSelect = new SqliteCommand(strsql, SqlConn);
        cmdSelect.Parameters.Add(new SqliteParameter("@id", SceneId));

        SqliteDataReader DataDataReader = cmdSelect.ExecuteReader();//查询，返回DataDataReader
        // Only whether at least one row exists matters. The reader is closed on both paths so the
        // connection can run another command.
        if (DataDataReader.Read())
        {
            DataDataReader.Close();
            return true;
        }
        else
        {
            DataDataReader.Close();
            return false;
        }
    }

    /// <summary>
    /// 更新场景热度
    /// </summary>
    /// <param name="ID"></param>
    /// <param name="ClickSum"></param>
    /// <returns></returns>
    public bool UpdateSceneClick(string ID, string ClickSum)
    {
        // Sets the count to the given value rather than adding to it, and leaves the connection
        // open for the caller.
        string sqlupdate = "update scenelist set scene_clicksum=@clicksum where id=@id";
        return ExecuteNonQueryInit(sqlupdate, false,
                                   new SqliteParameter("@clicksum", ClickSum),
                                   new SqliteParameter("@id", ID));
    }

    /// <summary>
    /// 判断用户名是否存在
    /// </summary>
    /// <param name="UserName"></param>
    /// <returns></returns>
    private bool ExistsUserName(string UserName)
    {
        // Same check as ExistsScene, but against userbrand by user name; it leaves the connection
        // open.
        string strsql = "select id from userbrand where user_name=@user_name";
        SqliteCommand cmdSelect = new SqliteCommand(strsql, SqlConn);
        cmdSelect.Parameters.Add(new SqliteParameter("@user_name", UserName));

        SqliteDataReader DataDataReader = cmdSelect.ExecuteReader();//查询，返回DataDataReader
        if (DataDataReader.Read())
        {
            DataDataReader.Close();
            return true;
        }
        else
        {
            DataDataReader.Close();
            return false;
        }
    }

    public static bool SetUserInformation(string User_Name, string Brand_Id, string Permissions, string Exptime,
                                          string Role, string Distribution, string UID)
    {
        DataHelper DataHelper = new DataHelper();
        string sql = "insert into userbrand (user_name,brand_id,permissions,exptime,role,distribution,uid) values (@user_name," +
                          "@brand_id,@permissions,@exptime,@role,@distribution,@uid)";
        // Works as an upsert keyed on user_name: insert when the name is new, otherwise update the
        // other six columns. Both statements use the same parameter set.
        if (DataHelper.ExistsUserName(User_Name))
        {
            sql = "update userbrand set brand_id=@brand_id,permissions=@permissions,exptime=@exptime" +
                    ",role=@role,distribution=@distribution,uid=@uid where user_name=@user_name";
        }
        // True here closes the connection, so this instance is done afterwards.
        return DataHelper.ExecuteNonQueryInit(sql, true,
                                              new SqliteParameter("@user_name", User_Name),
                                              new SqliteParameter("@brand_id", Brand_Id),
                                              new SqliteParameter("@permissions", Permissions),
                                              new SqliteParameter("@exptime", Exptime),
                                              new SqliteParameter("@role", Role),
                                              new SqliteParameter("@distribution", Distribution),
                                              new SqliteParameter("@uid", UID));
    }

    public static string GetRole(string User_Name)
    {
        DataHelper DataHelper = new DataHelper();
        if (DataHelper.ExistsUserName(User_Name))
        {
            string sql = "select role from userbrand where user_name=@user_name";
            // On this path ExecuteDataBase itself closes the connection, which is why Close is
            // called only when the user is missing. The first column of the first row is returned.
            return DataHelper.ExecuteDataBase(sql, new SqliteParameter("@user_name", User_Name)).Rows[0][0].ToString();
        }
        DataHelper.Close();
        return string.Empty;
    }

    public static string GetPermissions(string User_Name)
    {
        DataHelper DataHelper = new DataHelper();
        if (DataHelper.ExistsUserName(User_Name))
        {
            string sql = "select permissions from userbrand where user_name=@user_name";
            // Same pattern as GetRole, reading the permissions column.
            return DataHelper.ExecuteDataBase(sql, new SqliteParameter("@user_name", User_Name)).Rows[0][0].ToString();
        }
        DataHelper.Close();
        return string.Empty;
    }

    public static string GetExptime(string User_Name)
    {
        DataHelper DataHelper = new DataHelper();
        if (DataHelper.ExistsUserName(User_Name))
        {
            string sql = "select exptime from userbrand where user_name=@user_name";
            try
            {
                // Any failure in the lookup, such as a null table or a table with no rows, falls
                // to the catch and yields an empty string.
                return DataHelper.ExecuteDataBase(sql, new SqliteParameter("@user_name", User_Name)).Rows[0][0].ToString();
            }
            catch
            {
                DataHelper.Close();
                return string.Empty;
            }
        }
        DataHelper.Close();
        return string.Empty;
    }

    public static string[] GetBrand(string User_Name)
    {
        string sql = "select brand_id,distribution from userbrand where user_name=@user_name";
        // Uses a static query on its own connection. It returns brand_id and distribution from the
        // first matching row, or null when the user has no row.
        DataTable dt = SelectDataBase(sql, new SqliteParameter("@user_name", User_Name));
        if (dt.Rows.Count > 0)
        {
            return new string[] { dt.Rows[0][0].ToString(),dt.Rows[0][1].ToString()};
        }
        return null;
    }

    /// <summary>
    /// 根据编号查询场景
    /// </summary>
    /// <param name="Number"></param>
    /// <returns></returns>
    public static DataTable SelectSceneBySceneNumber(string Number)
    {
        string sql = "select * from scenelist where scene_number=@scene_number";
        // Exact match on the scene number; the result may hold zero or more rows, or be null on
        // failure.
        return SelectDataBase(sql, new SqliteParameter("@scene_number", Number));
    }

    /// <summary>
    /// 根据ID查询场景
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static DataTable SelectSceneBySceneId(string id)
    {
        string sql = "select * from scenelist where id=@id";
        return SelectDataBase(sql, new SqliteParameter("@id", id));
    }

    /// <summary>
    /// 通过场景类型查询场景
    /// </summary>
    /// <param name="space_style">产品空间</param>
    /// <param name="product_cate">产品类别</param>
    /// <param name="Is720">是否显示720全景场景</param>
    /// <param name="Type">产品类型，付费还是免费</param>
    /// <returns></returns>
    public static DataTable SelectSceneByTypeAndStyle(string function_space, string space_style, string product_cate, bool Is720,string Sort,string Type)
    {
        // Starts empty, and each filter that is not "all" adds one condition. The first condition
        // added begins with "where" and later ones with "and".
        string sql = string.Empty;
        List<SqliteParameter> parameters = new List<SqliteParameter>();

        if (function_space!="all")
        {
            sql = sql + "where ','||function_space||',' like @function_space ";
            // The stored text can hold several comma-separated ids, so the id is matched as a whole
            // item of that list. Example: "2" matches both "2" and "3,2", but not "12".
            parameters.Add(new SqliteParameter("@function_space", "%," + function_space + ",%"));
        }

        if (space_style != "all")
        {
            if (sql!= string.Empty)
            {
                sql = sql + "and space_style=@space_style ";
            }else
            {
                sql = sql + "where space_style=@space_style ";
            }
            parameters.Add(new SqliteParameter("@space_style", space_style));
        }
        if (product_cate != "all")
        {
            if (sql != string.Empty)
            {
                sql = sql + "and product_cate like @product_cate ";
            }
            else
            {
                sql = sql + "where product_cate like @product_cate ";
            }
            // Substring match: "%" on both sides finds the category anywhere in the stored text.
            parameters.Add(new SqliteParameter("@product_cate", "%" + product_cate + "%"));
        }
        // When Is720 is false, tours are not excluded; only the scene_istour = '1' restriction is
        // left out.
        if (Is720)
        {
            if (sql == string.Empty)
            {
                sql = "where scene_istour='1'";
            }
            else
            {
                sql = sql + "and scene_istour='1'";
            }
        }

        // The sort column comes only from this fixed switch, never from caller text; any Sort
        // other than "Area" or "Popularity" sorts by id.
        string sortsql = "id";

        switch (Sort)
        {
            case "Area":
                sortsql = "scene_area";
                break;
            case "Popularity":
                sortsql = "scene_clicksum";
                break;
        }

        if (sql == string.Empty)
        {
            // The free/paid filter is always applied. Its leading space joins it to the Is720
            // fragment, which has no trailing space.
            sql = "where scene_free=@scene_free";
        }else
        {
            sql = sql + " and scene_free=@scene_free";
        }
        parameters.Add(new SqliteParameter("@scene_free", Type));

        // Example: function_space "2", the other filters "all", Is720 true and Sort "Area" give
        // "select * from scenelist where ','||function_space||',' like @function_space and
        // scene_istour='1' and scene_free=@scene_free order by scene_area desc".
        string sqlselect = "select * from scenelist " + sql +" order by "+ sortsql + " desc";
        return SelectDataBase(sqlselect, parameters.ToArray());
    }

    public static DataTable SelectSceneByText(string text,string sort, string type)
    {
        string sortsql = "id";

        switch (sort)
        {
            case "Area":
                sortsql = "scene_area";
                break;
            case "Popularity":
                sortsql = "scene_clicksum";
                break;
        }

        // Substring search on the scene number, filtered by scene_free and sorted newest-id, area
        // or popularity first, always descending.
        string sqlselect = "select * from scenelist where scene_number like @text and scene_free=@scene_free order by "+ sortsql + " desc";
        return SelectDataBase(sqlselect,
                              new SqliteParameter("@text", "%" + text + "%"),
                              new SqliteParameter("@scene_free", type));
    }

    public static string SceneNumberToId(string number)
    {
        string sql = "select id from scenelist where scene_number=@scene_number";
        // Returns the id of the first matching scene. If no scene has that number, indexing the
        // empty table throws, so callers need a number that exists.
        return SelectDataBase(sql, new SqliteParameter("@scene_number", number)).Rows[0][0].ToString();
    }

    /// <summary>
    /// 获取场景热度
    /// </summary>
    /// <returns></returns>
    public static DataTable GetSceneClick()
    {
        string sql = "select id,scene_clicksum from scenelist";
        return SelectDataBase(sql);
    }

    /// <summary>
    /// 增加场景热度
    /// </summary>
    /// <param name="ID"></param>
    /// <returns></returns>
    public static bool AddSceneClick(string ID)
    {
        // The increment happens inside SQL, so no read is needed first. The result is true even
        // when no row has that id, and in SQLite a NULL count plus one stays NULL.
        string sql = "update scenelist set scene_clicksum=scene_clicksum+1 where id=@id";
        return ExecuteNonQuery(sql, new SqliteParameter("@id", ID));
    }

    /// <summary>
    /// 删除所有场景
    /// </summary>
    /// <returns></returns>
    public static bool DeleteAllScene()
    {
        // Empties scenelist but keeps the table and leaves userbrand and dbversion untouched.
        string sql = "delete from scenelist";
        return ExecuteNonQuery(sql);
    }

    /// <summary>
    /// 获取场景风格和类型，两个字符串集合，第一个风格，第二个类型
    /// </summary>
    /// <param name="SceneNumber"></param>
    /// <returns></returns>
    public static string[] GetSceneStyleAndType(string SceneNumber)
    {
        string sql = "select space_style,function_space from scenelist where scene_number=@scene_number";
        DataTable dt = SelectDataBase(sql, new SqliteParameter("@scene_number", SceneNumber));
        // Both entries stay null unless exactly one scene matches the number, or when a name is
        // not found among the nodes.
        string[] outString = new string[2];
        if (dt.Rows.Count == 1)
        {
            string style = dt.Rows[0][0].ToString();
            // Only the first id of the comma-separated function_space list is looked up. Example:
            // "3,2" looks up type "3".
            string type = dt.Rows[0][1].ToString().Split(',')[0];
            // The type nodes are loaded on demand from GlobeClass the first time either lookup
            // runs.
            if (GlobeClass.SceneTypeNodes == null)
            {
                GlobeClass.GetSceneType();
            }
            foreach (XmlNode node in GlobeClass.SceneTypeNodes)
            {
                // Style names come from nodes with parentid "1" and type names from nodes with
                // parentid "0", each matched on the id attribute.
                if (node.Attributes["id"].Value == style && node.Attributes["parentid"].Value == "1")
                {
                    outString[0] = node.Attributes["name"].Value;
                }
                if (node.Attributes["id"].Value == type && node.Attributes["parentid"].Value == "0")
                {
                    outString[1] = node.Attributes["name"].Value;
                }
                // Stops scanning once both names are filled.
                if (!string.IsNullOrEmpty(outString[0]) && !string.IsNullOrEmpty(outString[1]))
                {
                    break;
                }
            }
        }
        return outString;
        
    }

    public static string GetSceneStyle(string SceneNumber)
    {
        string sql = "select space_style from scenelist where scene_number=@scene_number";
        DataTable dt = SelectDataBase(sql, new SqliteParameter("@scene_number", SceneNumber));
        if (dt.Rows.Count == 1)
        {
            string style = dt.Rows[0][0].ToString();
            if (style != string.Empty)
            {
                string styleName = string.Empty;
                if (GlobeClass.SceneTypeNodes == null)
                {
                    GlobeClass.GetSceneType();
                }
                // Unlike GetSceneStyleAndType this loop does not stop early, so if several nodes
                // match, the last one's name is returned.
                foreach (XmlNode node in GlobeClass.SceneTypeNodes)
                {
                    if (node.Attributes["id"].Value == style && node.Attributes["parentid"].Value == "1")
                    {
                        styleName = node.Attributes["name"].Value;
                    }
                }
                return styleName;
            }
            else
            {
                return string.Empty;
            }
        }
        return string.Empty;
    }
    /// <summary>
    /// 数据库版本
    /// </summary>
    static public void CreateAllSceneDataBase()
    {
        SetConnString();
        // Changing this string makes the next start rebuild every table, because the stored
        // version no longer matches.
        string DB_VERSION = "1.2";//升级先读这字符串
        //字符串
        string scenelist = "DROP TABLE IF EXISTS [scenelist];" +
                           "CREATE TABLE [scenelist]\r\n                                   " +
                           "([id] [varcher](20) NOT NULL,[scene_number] [text] NOT NULL, " +
                           "[scene_image] [text] NOT NULL ,\r\n                                   " +
                           "[scene_version] [text] NOT NULL, [scene_text] [text] NOT NULL, " +
                           "[function_space] [text],\r\n                                   [space_style] [text]," +
                           "[product_cate] [text],[scene_url] [text] Not Null,[scene_path] [text] NOT NULL,[scene_istour] [vercher](2) NOT NULL,[scene_clicksum][int](10),\r\n                           " +
                           "        [scene_area][varcher](20),[scene_free][varcher](2))";
        string userbrand = "DROP TABLE IF EXISTS [userbrand];" +
                           "CREATE TABLE [userbrand]\r\n                                   " +
                           "([id] INTEGER PRIMARY KEY,[user_name] [text] NOT NULL," +
                           " [brand_id] [varcher](20) NOT NULL,[permissions] [text] NOT NULL,[exptime][text],[role][vercher](1) NOT NULL,[distribution][text],[uid][text])";
        string dbversion = "DROP TABLE IF EXISTS [dbversion];" +
                           "CREATE TABLE [dbversion]\r\n                                   " +
                           "([id] INTEGER PRIMARY KEY,[version] [text] NOT NULL)";
        try
        {
            if (!Directory.Exists(Application.persistentDataPath + "/Data"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/Data");
            }
            string TheFile = Application.persistentDataPath + "/Data/Data.db";
            if (!File.Exists(TheFile))
            {
                //建立新数据库时执行
                SqliteConnection.CreateFile(TheFile);
                SqliteConnectionStringBuilder connectionStringBuilder = new SqliteConnectionStringBuilder();
                connectionStringBuilder.DataSource = TheFile;
                DataHelper DataHelper = new DataHelper();
                // The whole setup runs as one command text with statements separated by
                // semicolons. Inserting the version right after creating dbversion gives it id 1,
                // which GetDBVersion reads.
                string sqlInit = dbversion + ";insert into dbversion (version) values ('" + DB_VERSION + "');" + scenelist + ";" + userbrand;

                DataHelper.ExecuteNonQueryInit(sqlInit);
            }
            else
            {
                DataHelper DataHelper = new DataHelper();
                //打开更新时执行
                string oldVersion = DataHelper.GetDBVersion();
                // Any mismatch triggers a rebuild, including an empty string when the version
                // can't be read. The rebuild drops scenelist and userbrand, so their stored rows
                // are lost.
                if (oldVersion != DB_VERSION)
                {
                    //重建库
                    string sqlInit = dbversion + ";insert into dbversion (version) values ('" + DB_VERSION + "');" + scenelist + ";" + userbrand;

                    DataHelper = new DataHelper();
                    DataHelper.ExecuteNonQueryInit(sqlInit);
                }                
            }
        }
        catch (Exception ex)
        {
            // Failures are logged and shown to the user in a message box instead of being thrown.
            Debug.Log(ex.ToString());
            UguiMessageBox.Show("提示", ex.Message, UguiMessageButtonStyle.Ok);        
        }
    }


    public string GetDBVersion()
    {
        //返回版本
        string sqlSelect = "select version from dbversion where id=1";

        try
        {
            // Reads row id 1. Any failure, such as a missing table or no row, returns an empty
            // string. Because of ExecuteDataBase, this instance's connection is closed afterwards.
            return ExecuteDataBase(sqlSelect).Rows[0][0].ToString();
        }
        catch
        {
            return string.Empty;
        }
    }

    public static bool ExecuteNonQuery(string strsq)
    {
        return ExecuteNonQuery(strsq, new SqliteParameter[0]);
    }

    public static bool ExecuteNonQuery(string strsq, params SqliteParameter[] parameters)
    {
        // A new connection per call is opened inside the try, so even a failure to open returns
        // false.
        SqliteConnection sqlConn = new SqliteConnection(Strcn);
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

    public static DataTable SelectDataBase(string sql, params SqliteParameter[] parameters)
    {
        // Same row copying as the instance ExecuteDataBase, but on its own connection, so it works
        // without an instance. It returns null on any failure.
        SqliteConnection sqlConn = new SqliteConnection(Strcn);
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
            //关闭、释放资源        
            cmdSelect.Dispose();
            DataDataReader.Close();
            sqlConn.Close();
            sqlConn.Dispose();
            return dt;
        }
        catch
        {
            sqlConn.Close();
            sqlConn.Dispose();
            return null;
        }

    }






}
