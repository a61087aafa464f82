/*
 * Login result with a token, user id, optional login time, error text and success flag.
 */
namespace Welrenia.Avalon.Communication.DataObject;

public class LoginResponse
{
	public string  Token     { get; set; }
	public Guid    UserId    { get; set; }
	public DateTimeOffset? LoginTime { get; set; }
	public string  Error     { get; set; }
	public bool Success { get; set; }
}
