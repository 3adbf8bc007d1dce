using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<Site>
{
}

/// <summary>
/// The site started by ./start on a copy of the web root, so with a database of its own, and a signed-in
/// user "tester" who holds the monthly summary; stopped by its process id.
/// </summary>
public sealed class Site : IDisposable
{
    private readonly string root = Path.Combine(Path.GetTempPath(), "site-" + Guid.NewGuid());
    private readonly Process start;

    public Site()
    {
        string repository = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        Process.Start("cp", "-r " + repository + "/src " + root).WaitForExit();
        File.Delete(root + "/App_Data/timetrack.db");
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = "http://127.0.0.1:" + port + "/";
        ProcessStartInfo info = new ProcessStartInfo("bash", repository + "/start") { UseShellExecute = false };
        info.EnvironmentVariables["WEBROOT"] = root;
        info.EnvironmentVariables["PORT"] = port.ToString();
        start = Process.Start(info);
        for (int i = 0; i < 120 && !Ready(); i++)
        {
            Thread.Sleep(1000);
        }
        Sql("INSERT INTO users VALUES ('ut', 'tester', 'acc2', NULL, 0); INSERT INTO userFunctions VALUES ('ut', @p0);" +
            "INSERT INTO departments VALUES ('dt', 'Tests'); INSERT INTO reasons VALUES ('Doctor', 'Doctor'), ('Training', 'Training'), ('Outside', 'Outside')",
            "f0000000-0000-0000-0000-000000000001");
    }

    public string Url { get; private set; }

    private bool Ready()
    {
        try
        {
            return new HttpClient().GetAsync(Url + "Login.aspx").Result.IsSuccessStatusCode;
        }
        catch (AggregateException)
        {
            return false;
        }
    }

    public string Sql(string sql, params object[] values)
    {
        using (SqliteConnection connection = new SqliteConnection("Data Source=" + root + "/App_Data/timetrack.db"))
        {
            connection.Open();
            SqliteCommand command = new SqliteCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return Convert.ToString(command.ExecuteScalar());
        }
    }

    /// <summary>An employee of the Tests department that tester may see.</summary>
    public void Employee(string id, int number)
    {
        Sql("INSERT INTO employees VALUES (@p0, @p1, @p2, 'dt'); INSERT INTO userEmployees VALUES ('ut', @p0)", id, number, "Employee " + number);
    }

    /// <summary>A work-resume day of 8h required, with the worked and extra time as HH:MM.</summary>
    public void Day(string employee, string date, int schedule, string worked, string extra = "00:00", bool fault = false, bool holiday = false)
    {
        Sql("INSERT INTO workResume VALUES (@p0, @p1 || ' 00:00:00', @p2, '1900-01-01 08:00:00', '1900-01-01 ' || @p3 || ':00', " +
            "'1900-01-01 ' || @p4 || ':00', @p5, 0, 0, 0, @p6)", employee, date, schedule, worked, extra, fault, holiday);
    }

    /// <summary>An absence from start to end (yyyy-MM-dd HH:MM:SS) of the hours and minutes given.</summary>
    public void Absence(string employee, string reason, string startDate, string endDate, int hours, int minutes = 0)
    {
        Sql("INSERT INTO absences VALUES (@p0, @p1, @p2, @p3, 0, @p4, @p5)", employee, reason, startDate, endDate, hours, minutes);
    }

    public void Dispose()
    {
        Process.Start("kill", start.Id.ToString()).WaitForExit();
        start.WaitForExit();
        Directory.Delete(root, true);
    }
}

/// <summary>A browser's session on the site: its cookies, the page it is on and that page's address.</summary>
public class Browser
{
    private readonly HttpClient http;
    private Uri address;

    public Browser(Site site)
    {
        http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(site.Url) };
    }

    public string Page { get; private set; }

    public string Address
    {
        get { return address.PathAndQuery; }
    }

    public Browser Get(string path)
    {
        return Read(http.GetAsync(path).Result);
    }

    /// <summary>Posts the page back with its hidden fields and the fields given as name, value pairs.</summary>
    public Browser Post(params string[] fields)
    {
        List<KeyValuePair<string, string>> form = Regex.Matches(Page, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
            .Cast<Match>().Select(m => new KeyValuePair<string, string>(m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value))).ToList();
        for (int i = 0; i < fields.Length; i += 2)
        {
            form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
        }
        return Read(http.PostAsync(address, new FormUrlEncodedContent(form)).Result);
    }

    private Browser Read(HttpResponseMessage response)
    {
        address = response.RequestMessage.RequestUri;
        Page = response.Content.ReadAsStringAsync().Result;
        return this;
    }

    public Browser SignIn(string user, string language)
    {
        return Get("Login.aspx").Post("txtUser", user, "ddlLanguage", language, "btnSignIn", "Sign in");
    }

    /// <summary>Presses "See report" with the dates (yyyy-MM-dd) and the tree nodes ticked.</summary>
    public Browser Report(string startDate, string endDate, params string[] ticked)
    {
        return Post(new[] { "ASPxDateEdit1", startDate, "ASPxDateEdit2", endDate, "ASPxButtonReport", "See report" }
            .Concat(ticked.SelectMany(key => new[] { "ddNodes$TreeDeps", key })).ToArray());
    }

    /// <summary>The report's row of the employee: its cells in the page's column order.</summary>
    public string[] Row(string idEmployee)
    {
        string row = Regex.Match(Page, "<tr><td>" + idEmployee + "</td>.*?</tr>").Value;
        return Regex.Matches(row, "<td>(.*?)</td>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
    }

    public int Rows
    {
        get { return Regex.Matches(Page, "<tr><td>").Count; }
    }

    /// <summary>The report's named value.</summary>
    public string Value(string name)
    {
        return Regex.Match(Page, "<dt>" + name + "</dt><dd>(.*?)</dd>").Groups[1].Value;
    }
}
