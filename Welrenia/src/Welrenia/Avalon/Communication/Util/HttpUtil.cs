/*
 * Builds URL query strings from request objects and sends typed requests over HttpClient. Request
 * takes the verb and path from the request type's ApiRoute attribute. It puts ToQueryString output
 * in the URL for GET and DELETE, or a JSON body for PUT, PATCH and POST, then reads the reply as
 * the response type. Any exception goes to the OutException callback of AvalonRequestOptions and
 * yields the default value.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using Welrenia.Avalon.Communication.DataObject.DTO.Account;
using Welrenia.Avalon.Communication.DataObject.Interfaces;
using Newtonsoft.Json;

#endregion

namespace Welrenia.Avalon.Communication.Util;

public static class HttpUtil
{
	/// <summary>
	/// Reflects over readable public properties, drops null ones, and escapes each remaining pair
	/// as name=value, joined by &amp;. For example, Name = "a b" and Ids = a List&lt;int&gt; of 1
	/// and 2 yield Name=a%20b and Ids=1%2C2. Pair order follows GetProperties.
	/// </summary>
	public static string ToQueryString( this object request, string separator = "," )
	{
		if( request == null )
			throw new ArgumentNullException( nameof( request ) );

		// Get all properties on the object
		var queryValue = request.GetType()
		                        .GetProperties()
		                        .Where( x => x.CanRead )
		                        .Where( x => x.GetValue( request, null ) != null )
		                        .ToDictionary( x => x.Name, x => x.GetValue( request, null ) );

		// Strings are excluded because they are IEnumerable<char>. The keys are copied with
		// ToList, so the loop enumerates a separate list while it replaces values in queryValue.
		foreach( var key in queryValue.Where( x => ( !( x.Value is string ) && ( x.Value is IEnumerable ) ) ).Select( x => x.Key )
		                              .ToList() )
		{
			var valueType    = queryValue[key].GetType();
			// Generic collections give their first generic argument as the element type, and
			// arrays give theirs through GetElementType: List<int> gives int, string[] gives
			// string.
			var valueElemType = valueType.IsGenericType ? valueType.GetGenericArguments()[0] : valueType.GetElementType();

			if( valueElemType.IsValueType || ( valueElemType == typeof( string ) ) )
			{
				var enumerable = queryValue[key] as IEnumerable;
				queryValue[key] = string.Join( separator, enumerable.Cast<object>() );
			}
		}

		return string.Join( "&", queryValue.Select( x =>
		                                            {
			                                            var evalValue = x.Value;

			                                            // Covariance makes collections of reference-type
			                                            // elements match IEnumerable<object>, so they become
			                                            // indented JSON text. Flattened values are now
			                                            // strings and do not match.
			                                            if( x.Value is IEnumerable<object> )
				                                            evalValue = JsonConvert.SerializeObject( x.Value, AvalonRequestOptions.IgnoreSerializerErrorSettings );

			                                            // Get the key value pair and encode it.
			                                            return Uri.EscapeDataString( x.Key ) + "=" + Uri.EscapeDataString( evalValue.ToString() );
		                                            } ) );
	}

	/// <summary>
	/// Returns default(IReturn) when the request type has no ApiRoute attribute or when any
	/// exception is caught. The type parameter IReturn is the response type tied to the request
	/// through IReturn&lt;IReturn&gt;.
	/// </summary>
	public static async Task<IReturn> Request<IReturn>( this HttpClient client,
	                                                    IReturn<IReturn>       request,
	                                                    AvalonRequestOptions   options = null )
		where IReturn : IResponse
	{
		return await Task.Run( async () =>
		                       {
			                       if( options == null )
				                       options = new AvalonRequestOptions();
			                       try
			                       {
				                       var apiRoute = request.GetType().GetTypeInfo().GetCustomAttribute<ApiRouteAttribute>();
				                       if( apiRoute != null )
				                       {
					                       var template = apiRoute.Template;

					                       // The leading slash is removed so HttpClient resolves
					                       // the path relative to its BaseAddress. A rooted path
					                       // would replace the base address's own path.
					                       template = template.TrimStart( '/' );

					                       HttpResponseMessage response = null;

					                       switch(apiRoute?.RouteVerb)
					                       {
							                       case ERouteVerb.GET:
								                       // The question mark is always appended, so a request
								                       // with no non-null properties calls the route
								                       // followed by a bare ?.
								                       response = await client.GetAsync( template + '?' + request.ToQueryString() );
								                       break;
							                       case ERouteVerb.PUT:
								                       
								                       using (var body = new StringContent(JsonConvert.SerializeObject(request)))
								                       {
									                       // StringContent otherwise labels the body
									                       // text/plain. This value sets application/json with
									                       // no charset parameter.
									                       body.Headers.ContentType= new System.Net.Http.Headers.MediaTypeHeaderValue( "application/json");
									                       response = await client.PutAsync(template ?? "", body);
									                       
								                       }

								                       break;
							                       case ERouteVerb.PATCH:
								                       using (var body = new StringContent(JsonConvert.SerializeObject(request)))
								                       {
									                       body.Headers.ContentType= new System.Net.Http.Headers.MediaTypeHeaderValue( "application/json");
									                       response = await client.PatchAsync(template ?? "", body);
									                       
								                       }

								                       break;
							                       case ERouteVerb.DELETE:
								                       response = await client.DeleteAsync( template + '?' + request.ToQueryString() );
								                       break;
							                       case ERouteVerb.POST:
								                       using (var body = new StringContent(JsonConvert.SerializeObject(request)))
								                       {
									                       body.Headers.ContentType= new System.Net.Http.Headers.MediaTypeHeaderValue( "application/json");
									                       
									                       response = await client.PostAsync(template ?? "", body);

									                       
								                       }
								                       break;
					                       }


					                       // The body is deserialized as IReturn whatever the HTTP
					                       // status code is.
					                       return await response.Content.ReadAsAsync<IReturn>();
				                       }
			                       }
			                       catch( HttpRequestException httpRequest )
			                       {
				                       options?.OutException?.Invoke( httpRequest );
			                       }
			                       catch( Exception outException )
			                       {
				                       options?.OutException?.Invoke( outException );
			                       }

			                       // Reached when the type has no ApiRoute attribute, or after a
			                       // caught exception.
			                       return default( IReturn );
		                       } );
	}

	public class AvalonRequestOptions
	{
		/// <summary>
		/// Used by ToQueryString: output is indented, and each serialization error is marked
		/// handled, so Json.NET skips the failing member instead of throwing.
		/// </summary>
		public static readonly JsonSerializerSettings IgnoreSerializerErrorSettings = new JsonSerializerSettings
		                                                                              {
			                                                                              Formatting = Formatting.Indented,
			                                                                              Error      = (sender, args) => { args.ErrorContext.Handled = true; }
		                                                                              };

		/// <summary>
		/// Callback that receives any exception Request catches. When it is left null, exceptions
		/// are discarded.
		/// </summary>
		public Action<Exception> OutException;
	}
}
