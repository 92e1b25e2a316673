/*
 * Builds ad image data from JSON text: Create decodes it to a list and copies four fields from the
 * first entry, keeping the field defaults when nothing is decoded.
 */
namespace SyreVex.UnitySDK
{
    using System.Collections.Generic;
    
    internal class ResponseZenreFenData
    {
        public int adimageheight = 200;
        
        public string adimageurl = string.Empty;
        
        public int adimagewidth = 200;
        
        public string adtrackinglink = string.Empty;
        
        public static ResponseZenreFenData Create(string text)
        {
            ResponseZenreFenData responseData = new ResponseZenreFenData();
            List<object> list = (List<object>)MiniJSONCustom.JsonDecode(text);
            // Only the first entry is read; a missing key there yields 0 or an empty string, so
            // the 200 sizes survive only for a null or empty list.
            if (list != null && list.Count > 0)
            {
                Dictionary<string, object> first = (Dictionary<string, object>)list[0];
                responseData.adimageheight = ParseUtils.Parse<int>("adimageheight", first, 0);
                responseData.adimageurl = ParseUtils.Parse<string>("adimageurl", first, string.Empty);
                responseData.adimagewidth = ParseUtils.Parse<int>("adimagewidth", first, 0);
                responseData.adtrackinglink = ParseUtils.Parse<string>("adtrackinglink", first, string.Empty);
            }
            return responseData;
        }
    }
}
