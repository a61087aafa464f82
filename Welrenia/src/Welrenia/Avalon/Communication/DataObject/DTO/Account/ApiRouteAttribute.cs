/*
 * Attribute that pairs a request type with a route template and an HTTP verb, which defaults to
 * GET when none is given.
 */
using System;

namespace Welrenia.Avalon.Communication.DataObject.DTO.Account;

#nullable enable
public sealed class ApiRouteAttribute : Attribute
{
  public ERouteVerb RouteVerb { get; set; }
  public string Template { get; set; }
  public ApiRouteAttribute(string template, ERouteVerb routeVerb = ERouteVerb.GET)
  {
    Template = template;
    RouteVerb = routeVerb;
  }
}
