/*
 * After a Web API action runs, this filter swaps any JSON object response for one serialized with
 * its own formatter. That formatter's contract resolver leaves property names as they are, so the
 * JSON keys match the .NET property names exactly instead of whatever casing the original
 * formatter applied. The formatter is configured once in the attribute's constructor and reused
 * for every response this attribute instance handles.
 */
using Newtonsoft.Json.Serialization;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web.Http.Filters;

namespace FennoRo.Estimate.Filters
{
  public class PascalCaseAttribute : ActionFilterAttribute
  {
    private JsonMediaTypeFormatter _pascalCasingFormatter = new JsonMediaTypeFormatter();

    public PascalCaseAttribute()
    {
      _pascalCasingFormatter.SerializerSettings.ContractResolver = new PascalCasePropertyNamesContractResolver();
    }

    public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
    {
      // Response can be null, which the null-conditional covers, and content that is not
      // ObjectContent, such as string or stream content, becomes null here and is left untouched.
      var objectContent = actionExecutedContext.Response?.Content as ObjectContent;

      if (objectContent != null &&
          objectContent.Formatter is JsonMediaTypeFormatter)
      {
        // replace existing content with new content using same 
        // value in pascalCasingFormatter
        actionExecutedContext.Response.Content =
            new ObjectContent(objectContent.ObjectType,
                              objectContent.Value,
                              _pascalCasingFormatter);
      }
    }
  }

  public class PascalCasePropertyNamesContractResolver : DefaultContractResolver
  {
    /// <summary>
    /// Resolves the name of the property.
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    protected override string ResolvePropertyName(string propertyName)
    {
      // Returning the name unchanged skips any renaming, so a property such as ClaimNumber is
      // written as "ClaimNumber".
      return propertyName;
    }
  }
}
