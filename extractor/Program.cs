using System;
using System.IO;
using System.Net;

namespace CS2_Lights_Extractor_ToFile
{
    static class Program
    {
        static void Main()
        {
            //LISTEN WHERE gamestate_integration_cs2lights.cfg TELLS THE GAME TO POST
            HttpListener myListener = new HttpListener();
            myListener.Prefixes.Add("http://localhost:3000/");
            myListener.Start();

            while (true)
            {
                HttpListenerContext myContext = myListener.GetContext();

                //STORE THE GAME STATE WHERE CS2 LIGHTS READS IT
                StreamReader myBodyReader = new StreamReader(myContext.Request.InputStream);
                string tempString = myBodyReader.ReadToEnd();
                myBodyReader.Close();
                try
                {
                    File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "\\Sample.txt", tempString);
                }
                catch (IOException)
                {
                    //FILE IS BEING READ -> THE GAME POSTS AGAIN SOON
                }

                myContext.Response.Close();
            }
        }
    }
}
