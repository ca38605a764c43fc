/*
 * Keeps one SQLite connection to a database file in Application.persistentDataPath, copying the
 * bundled file from streamingAssets when it is missing, and runs queries on the LinkList table.
 * connectDB must create dbcon before any query method runs. Each query stores its command and
 * reader in the shared dbcmd and reader fields, replacing earlier ones, and closeDB releases what
 * those fields hold. Query methods log and swallow exceptions, so callers get empty or partial
 * results instead of errors.
 */
using System;
using System.Data;
using System.Collections.Generic;
using UnityEngine;
using Mono.Data.Sqlite;

public class DBHelper : MonoBehaviour {
    /// <summary>
    /// global variables
    /// </summary>
    private string dbName = "BelnenorDB.db";

    private string connection;
    private string sql;
    private SqliteConnection dbcon;
    private IDbCommand dbcmd;
    private IDataReader reader;

    [SerializeField]
	private ConnectionStatus connected = ConnectionStatus.notConnected;


    public ConnectionStatus isDBUsing()
    {
        return connected;
    }

    // Init Database
    [System.ObsoleteAttribute]
    public void connectDB() {

        Debug.Log("try to connect");

        try
        {
            string filePath = System.IO.Path.Combine(Application.persistentDataPath, dbName);
            string streamingAssetsPath = System.IO.Path.Combine(Application.streamingAssetsPath, dbName);

            // Check database file exists
            if (!System.IO.File.Exists(filePath))
            {
				// для Android
				if(Application.platform == RuntimePlatform.Android)
				{
					// On Android the streamingAssets folder is packed inside the application
					// package, so the file is read through WWW rather than copied with File.Copy.
					WWW loadDB = new WWW(streamingAssetsPath);
					// Spins until the download finishes, blocking the caller so the bytes are
					// complete before they are written.
					while (!loadDB.isDone) {}
					System.IO.File.WriteAllBytes(filePath, loadDB.bytes);
				}
				else
                {
					System.IO.File.Copy(streamingAssetsPath, filePath, true);
                }
            }

			connection = "URI=file:" + filePath;
			Debug.Log("Stablishing connection to: " + connection);
			dbcon = new SqliteConnection(connection);
			dbcon.Open();

			// Status becomes connected only when Open leaves the connection in the Open state.
			if (dbcon.State == ConnectionState.Open) {
				connected = ConnectionStatus.connected;
			}
			else {
				connected = ConnectionStatus.notConnected;
			}

			Debug.Log("connected");
        }
        catch (Exception e)
        {
            Debug.Log(e);
            Debug.Log("not open");
            connected = ConnectionStatus.notConnected;
        }
    }

    public void closeDB() {

        // The reader is closed before its command is disposed and before the connection is closed.
        // dbcon is used without a check, so a successful connectDB must come first.
        if (reader != null) {
            reader.Close();
        }
        reader = null;
        if (dbcmd != null) {
            dbcmd.Dispose();
        }
        dbcmd = null;
        dbcon.Close();
        dbcon = null;

		Debug.Log("closed");
		connected = ConnectionStatus.notConnected;
	}

    private static readonly string TABLE_LINK_LIST = "LinkList";
    private static readonly string[] COLUMNS_LINK_LIST = new string[]
    {
        "id",
        "name",
        "url",
        "iconUrl"
    };


    /// <summary>
    /// SELECT QUERY
    /// </summary>
    /// <returns></returns>
    public List<LinkInfo> getLinkList()
    {
        // Created before the try, so the caller gets a list even on failure, holding whatever rows
        // were read before the error.
        List<LinkInfo> linkList = new List<LinkInfo>();

        try
        {
            sql = "SELECT * FROM " + TABLE_LINK_LIST;
            dbcmd = dbcon.CreateCommand();
            dbcmd.CommandText = sql;
            reader = dbcmd.ExecuteReader();

            while (reader.Read())
            {
                LinkInfo info = new LinkInfo();
                // Columns are read by position and column 0 (id) is skipped, so the table's
                // columns must be in the order listed in COLUMNS_LINK_LIST.
                info.setAppName(reader.GetString(1));
                info.setUrl(reader.GetString(2));
                info.setIconUrl(reader.GetString(3));
                linkList.Add(info);
            }
        } catch(Exception e)
        {
            Debug.Log(e);
        }

        return linkList;
    }

    /// <summary>
    /// INSERT QUERY
    /// </summary>
    /// <param name="name"></param>
    /// <param name="url"></param>
    /// <param name="iconUrl"></param>
    public void addLinkInfoToList(string name, string url, string iconUrl)
    {
        try
        {
            sql = "INSERT INTO " + TABLE_LINK_LIST +
                "(" +
                COLUMNS_LINK_LIST[1] + "," +
                COLUMNS_LINK_LIST[2] + "," +
                COLUMNS_LINK_LIST[3] +
                ")" +
                " VALUES" +
                " (@name, @url, @iconUrl)"
                ;
            SqliteCommand insertCmd = dbcon.CreateCommand();
            insertCmd.CommandText = sql;
            // Values go in as parameters, and a null argument is stored as an empty string rather
            // than as NULL.
            insertCmd.Parameters.AddWithValue("@name", name ?? string.Empty);
            insertCmd.Parameters.AddWithValue("@url", url ?? string.Empty);
            insertCmd.Parameters.AddWithValue("@iconUrl", iconUrl ?? string.Empty);
            dbcmd = insertCmd;
            reader = dbcmd.ExecuteReader();
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// DELETE QUERY
    /// </summary>
    public void deleteRows(string tableName)
    {
        try
        {
            // The name is written as a double-quoted identifier with embedded quotes doubled, so
            // my"tbl becomes "my""tbl". With no WHERE clause, every row of that table is removed.
            sql = "delete from \"" + (tableName ?? string.Empty).Replace("\"", "\"\"") + "\"";
            dbcmd = dbcon.CreateCommand();
            dbcmd.CommandText = sql;
            reader = dbcmd.ExecuteReader();
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    public int rowCheck()
    {
        int count = 0;

        try
        {
            // Counts rows by reading each one. A failure returns the count reached so far, or 0 if
            // the query itself fails.
            sql = "SELECT * FROM " + TABLE_LINK_LIST;
            dbcmd = dbcon.CreateCommand();
            dbcmd.CommandText = sql;
            reader = dbcmd.ExecuteReader();

            while (reader.Read())
            {
                count++;
            }
            Debug.Log(TABLE_LINK_LIST + " rows = " + count);
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
        return count;
    }
}
