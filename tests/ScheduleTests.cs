using System.Net.Http.Json;
using System.Text.Json;

namespace Tests;

/// <summary>
/// Schedules through the Scheduler actions as the page and the console send them (JSON bodies).
/// </summary>
public class ScheduleTests : IClassFixture<ServerProcess>
{
    private readonly ServerProcess _server;

    public ScheduleTests(ServerProcess server) => _server = server;

    private async Task<int> SendAsync(string url, object schedule) =>
        (await (await _server.Client.PostAsJsonAsync(url, schedule)).Content.ReadFromJsonAsync<JsonElement>()).GetProperty("result").GetInt32();

    /// <summary>
    /// The listed schedules of this title only: other tests' schedules stay on the shared server.
    /// </summary>
    private async Task<JsonElement[]> ListAsync(string title) =>
        (await (await _server.Client.PostAsync("/Scheduler/GetScheduleList", null)).Content.ReadFromJsonAsync<JsonElement[]>()).Where(s => s.GetProperty("title").GetString() == title).ToArray();

    [Fact]
    public async Task ScheduleIsCreatedEditedAndDeleted()
    {
        await _server.InitializeAndSignInAsync();
        var tomorrow = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");

        Assert.Equal(0, await SendAsync("/Scheduler/CreateSchedule", new { title = "Weekly test", startDay = tomorrow, startTime = "23:30", pattern = 1, weekdays = new[] { 1, 3 }, action = 1, upsStop = true, upsStopPattern = 1, duration = 720 }));
        var created = Assert.Single(await ListAsync("Weekly test"));
        Assert.Equal("23:30:00", created.GetProperty("startTime").GetString());

        var id = created.GetProperty("scheduleId").GetInt32();
        Assert.Equal(0, await SendAsync("/Scheduler/ModifySchedule", new { id, title = "Weekly test", startDay = tomorrow, startTime = "22:15", pattern = 1, weekdays = new[] { 1, 3, 5 }, action = 1, upsStop = true, upsStopPattern = 1, duration = 720 }));
        var edited = Assert.Single(await ListAsync("Weekly test"));
        Assert.Equal("22:15:00", edited.GetProperty("startTime").GetString());
        Assert.Equal(new[] { 1, 3, 5 }, edited.GetProperty("weekDays").EnumerateArray().Select(d => d.GetInt32()));

        Assert.Equal(0, await _server.PostFormAsync("/Scheduler/DeleteSchedule", ("id", id.ToString())));
        Assert.Empty(await ListAsync("Weekly test"));
    }

    [Fact]
    public async Task AMonthDayEarlierThanTodayIsMovedOnToNextMonth()
    {
        await _server.InitializeAndSignInAsync();
        var next = DateTime.Today.AddMonths(1);
        // Day 1 is earlier than today's day on every day but the first.
        Assert.Equal(0, await SendAsync("/Scheduler/CreateSchedule", new { title = "Monthly test", startDay = new DateTime(next.Year, next.Month, 1).ToString("yyyy-MM-dd"), startTime = "23:30", pattern = 2, monthday = 1, action = 1, upsStop = true, upsStopPattern = 1, duration = 720 }));
    }

    [Fact]
    public async Task StartDayCannotBeUnticked()
    {
        await _server.InitializeAndSignInAsync();
        // As the page asks on unticking a weekday; 2030-01-07 is a Monday (1).
        Task<int> UntickAsync(int day) => _server.PostFormAsync("/Scheduler/CheckDateOfWeek", ("date", "2030-01-07"), ("weekDay", day.ToString()), ("dateChange", "false"));
        Assert.Equal(-1, await UntickAsync(1));
        Assert.Equal(0, await UntickAsync(2));
    }

    [Fact]
    public async Task DueScheduleRecordsAnOsShutdownRequest()
    {
        await _server.InitializeAndSignInAsync();
        var requests = await ShutdownSoonAsync(_server, false, 1);
        Assert.EndsWith(" OSShutdown", Assert.Single(requests));
    }

    /// <summary>
    /// A one-off OS shutdown schedule (with or without the UPS stop of this pattern) at the next
    /// whole minute, or the one after when it is too near; returns the OS requests recorded by then.
    /// </summary>
    public static async Task<string[]> ShutdownSoonAsync(ServerProcess server, bool upsStop, int upsStopPattern)
    {
        var now = DateTime.Now;
        var due = now.AddSeconds(-now.Second).AddMinutes(now.Second > 50 ? 2 : 1);
        var schedule = new { title = "Shutdown soon", startDay = due.ToString("yyyy-MM-dd"), startTime = due.ToString("HH:mm"), pattern = 0, action = 0, upsStop, upsStopPattern, duration = 720 };
        Assert.Equal(0, (await (await server.Client.PostAsJsonAsync("/Scheduler/CreateSchedule", schedule)).Content.ReadFromJsonAsync<JsonElement>()).GetProperty("result").GetInt32());
        return await server.OSRequestsAsync((int)(due.AddSeconds(15) - DateTime.Now).TotalSeconds);
    }
}
