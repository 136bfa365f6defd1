/*
 * Sends HTTP requests built by appending an identifier to a base address, and returns the reply
 * either parsed as a JSON object or as raw text. GetJson and SendPost show a MessageDialog when a
 * request fails and then return null. TryGetJson returns null silently. ReadErrorBody turns a
 * WebException into the text that GetJson shows. All three requests take their method and content
 * type from the string table.
 */
using System;
using System.Text;

namespace App.Sockets
{
    public class ApiClient
    {
        public Newtonsoft.Json.Linq.JObject GetJson(string b, string d)
        {
            // d goes through UrlEncoder.encrypt and is appended to b with no separator, so b must
            // already end where the identifier belongs.
            String wsid = UrlEncoder.encrypt(d.ToString());
            System.Net.HttpWebRequest wc = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(b + wsid);

            //configure HttpWebRequest
            wc.ContentType = App.Strings.StringTable.GetString279();
            wc.Method = App.Strings.StringTable.GetString227();
            try
            {
                // GetResponse throws WebException for error statuses, so only successful replies
                // reach the parse below.
                System.Net.HttpWebResponse httpResponse = (System.Net.HttpWebResponse)wc.GetResponse();
                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(httpResponse.GetResponseStream()))
                {
                    string result = streamReader.ReadToEnd();
                    // A body that is not a JSON object makes DeserializeObject throw a non-web
                    // exception, which lands in the general catch and shows the generic message.
                    Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(result);
                    return json;
                }
            }
            catch (System.Net.WebException e)
            {
                // For a 400 reply the dialog shows the server's own body text; for other failures
                // it shows the generic string.
                String text = ReadErrorBody(e);
                App.Controls2.MessageDialog success = new App.Controls2.MessageDialog(text, App.Strings.StringTable.GetString229());
                success.ShowDialog();
            }
            catch (System.Exception)
            {
                App.Controls2.MessageDialog success = new App.Controls2.MessageDialog(App.Strings.StringTable.StringAt860(), App.Strings.StringTable.GetString229());
                success.ShowDialog();

            }
            // Reached only after a dialog has been shown, so a caller that gets null should treat
            // the failure as already reported.
            return null;
        }
        public static String ReadErrorBody(System.Net.WebException e)
        {
            String st;
            // Failures at the connection level carry no HTTP response, so response is null and the
            // generic message is returned.
            System.Net.HttpWebResponse response = e.Response as System.Net.HttpWebResponse;
            if (response == null)
            {
                return App.Strings.StringTable.StringAt860();
            }
            System.Net.HttpStatusCode statusCode = response.StatusCode;

            int error = (int)statusCode;

            // Only status 400 exposes the body; for example, a 404 or 500 returns the same generic
            // text as a network failure.
            if (error != 400)
            {
                return App.Strings.StringTable.StringAt860();
            }
            else
            {
                System.IO.Stream responseSteam = response.GetResponseStream();

                using (System.IO.StreamReader srReader = new System.IO.StreamReader(responseSteam))
                {
                    st = srReader.ReadToEnd();

                }
                return st;
            }
        }

        /// <summary>
        /// Makes the same request as GetJson, but any failure, including a malformed JSON body,
        /// returns null without telling the user.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject TryGetJson(string b, string d)
        {
            String wsid = UrlEncoder.encrypt(d.ToString());
            System.Net.HttpWebRequest wc = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(b + wsid);

            //configure HttpWebRequest
            wc.ContentType = App.Strings.StringTable.GetString279();
            wc.Method = App.Strings.StringTable.GetString227();
            try
            {
                System.Net.HttpWebResponse httpResponse = (System.Net.HttpWebResponse)wc.GetResponse();
                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(httpResponse.GetResponseStream()))
                {
                    string result = streamReader.ReadToEnd();
                    Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(result);
                    return json;
                }
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// g decides whether d goes through UrlEncoder.encrypt or is used as given; e, when it is
        /// non-empty, is sent as a UTF-8 body.
        /// </summary>
        public String SendPost(string b, string d, string e, Boolean g)
        {
            String wsid;
            if (g)
            {
                wsid = UrlEncoder.encrypt(d.ToString());
            }
            else
            {
                wsid = d.ToString();
            }
            // Unlike GetJson, this puts a string-table separator between b and the identifier.
            System.Net.HttpWebRequest wc = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(b + App.Strings.StringTable.StringAt861() + wsid);
            wc.ContentType = App.Strings.StringTable.GetString279();
            wc.Method = App.Strings.StringTable.GetString227();
            try
            {
                // A null or empty e sends no body and leaves ContentLength unset.
                if (e != null && e.Length > 0)
                {
                    byte[] body = System.Text.Encoding.UTF8.GetBytes(e);
                    // ContentLength must be the UTF-8 byte count, not e.Length; for example, "é"
                    // is one char but two bytes.
                    wc.ContentLength = body.Length;
                    using (System.IO.Stream requestStream = wc.GetRequestStream())
                    {
                        requestStream.Write(body, 0, body.Length);
                    }
                }
                System.Net.HttpWebResponse httpResponse = (System.Net.HttpWebResponse)wc.GetResponse();
                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(httpResponse.GetResponseStream()))
                {
                    string result = streamReader.ReadToEnd();
                    // The reply text is returned unparsed, and every failure, including a 400,
                    // shows only the generic message.
                    return result;
                }
            }
            catch (System.Exception)
            {
                App.Controls2.MessageDialog success = new App.Controls2.MessageDialog(App.Strings.StringTable.StringAt860(), App.Strings.StringTable.GetString229());
                success.ShowDialog();
            }
            return null;
        }
    }
}
