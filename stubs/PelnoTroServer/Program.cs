// Stand-in for the PelnoTro web service that the app calls (api/v1/...): users, their
// reviews and stats kept in memory. Start: dotnet run --project stubs/PelnoTroServer -- --urls http://127.0.0.1:5080
using System.Security.Cryptography;

var plates = new[] { ("1", "ABC123", "CA"), ("2", "7XYZ42", "TX"), ("3", "JKL 909", "NY"),
    ("4", "GO4IT", "X"), ("5", "PR 2210", "PR"), ("6", "HNL808", "HI") };
var users = new Dictionary<string, User>();
var tokens = new Dictionary<string, User>();
var app = WebApplication.Create(args);

User user(HttpRequest r)
{
    var auth = r.Headers.Authorization.ToString();
    return auth.StartsWith("Bearer ") && tokens.TryGetValue(auth[7..], out var u) ? u : null;
}

// The review last given to a user: each plate's characters ("1"), then its state ("2")
(string id, string answer, string review_id, string review_type) open(User u)
{
    var (id, chars, state) = plates[u.at / 2];
    return u.at % 2 == 0 ? (id, chars, "1", "chars") : (id, state, "2", "state");
}

object review(User u, HttpRequest r)
{
    var o = open(u);
    return new { error = "0", error_text = "", review = $"{r.Scheme}://{r.Host}/plates/{o.id}.png",
        review_type = o.review_type, review_id = o.review_id, review_id_id = o.id,
        stats_total_chars = u.chars.ToString(), stats_total_states = u.states.ToString(),
        stats_review_score = (u.chars + u.states == 0 ? 0 : 100 * u.right / (u.chars + u.states)).ToString() };
}

object next(User u, HttpRequest r)
{
    u.at = (u.at + 1) % (2 * plates.Length);
    return review(u, r);
}

object error(string code, string text) => new { error = code, error_text = text };
string plain(string s) => (s ?? "").Replace(" ", "").ToUpperInvariant();

app.MapPost("/api/v1/user_login", (Login l) =>
{
    if (string.IsNullOrWhiteSpace(l.email) || !l.email.Contains('@')) return error("1", "Enter a valid email");
    lock (users)
    {
        if (!users.TryGetValue(l.email, out var u)) users[l.email] = u = new User();
        u.updates = l.updates;
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        tokens[token] = u;
        return new { error = "0", error_text = "", user_token = token };
    }
});

app.MapGet("/api/v1/review_new", (HttpRequest r) =>
{
    lock (users) { var u = user(r); return u == null ? error("2", "Please log in") : next(u, r); }
});

app.MapPost("/api/v1/review_submit", (Review a, HttpRequest r) =>
{
    lock (users)
    {
        var u = user(r);
        if (u == null) return error("2", "Please log in");
        var stale = error("3", "Not the open review");
        if (u.at < 0) return stale;
        var o = open(u);
        if (a.review_id != o.review_id || a.review_id_id != o.id || a.review_type != o.review_type) return stale;
        if (o.review_id == "1") u.chars++; else u.states++;
        if (plain(a.answer) == plain(o.answer)) u.right++;
        return next(u, r);
    }
});

app.MapGet("/plates/{id}.png", (string id) => plates.Any(p => p.Item1 == id)
    ? Results.File(Path.Combine(AppContext.BaseDirectory, "plate.png"), "image/png") : Results.NotFound());

app.Run();

class User { public string updates; public int at = -1, chars, states, right; }
record Login(string email, string password, string updates);
record Review(string answer, string review_type, string review_id, string review_id_id);
