/*
 * Tests the configuration screen's bindings by reading its source text and the HTML pages from
 * disk. For each settings type, a regex takes the screen's OnWeb and FromWeb method bodies, picks
 * out every ConfigurationRequest field used there, resolves it by reflection to an input name, and
 * looks for that name in the page's text. A second test checks the element ids and script calls
 * that the screen depends on across all the pages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using SerialServerManager.Messages;
using Xunit;

namespace SerialServerManager.Tests
{
    /// <summary>
    /// The configuration screen finds its inputs on the pages by name; an input it reads or writes
    /// that a page lacks ends in "Html element not found". The names are taken from the screen's
    /// own Load...OnWeb and Save...FromWeb methods.
    /// </summary>
    public class WebPagesTests
    {
        static string Root()
        {
            // Climbs from the test output folder one directory at a time until it reaches the
            // folder holding src/ConfigurationScreen.cs.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "src", "ConfigurationScreen.cs")))
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            return folder;
        }

        static string Page(string path)
        {
            return File.ReadAllText(path);
        }

        [Theory]
        [InlineData("GeneralSettings", "general.html")]
        [InlineData("NetworkSettings", "network.html")]
        [InlineData("SerialSettings", "port_serial.html")]
        [InlineData("SocketSettings", "port_network.html")]
        [InlineData("AdvancedSettings", "port_advanced.html")]
        public void EachPageHoldsTheInputsTheScreenUses(string settings, string page)
        {
            string screen = File.ReadAllText(Path.Combine(Root(), "src", "ConfigurationScreen.cs"));
            // Each page is located by swapping the file name in the general page's path, so all
            // five pages are expected in the same folder.
            string html = Page(UI.Common.WEB_PATH_GENERAL.Replace("general.html", page));
            // Singleline lets the lazy body span lines, and it ends at the first closing brace
            // indented eight spaces; exactly one load and one save method must match for each
            // settings type.
            MatchCollection methods = Regex.Matches(screen, @"private void \w+(OnWeb|FromWeb)\(HtmlElementCollection allWebElements, " + settings + @" \w+\)(.*?)\n        \}\n", RegexOptions.Singleline);
            Assert.Equal(2, methods.Count);

            List<string> missing = new List<string>();
            foreach (Match method in methods)
            {
                // a radio button is found by its value as well
                foreach (Match key in Regex.Matches(method.Groups[2].Value, @"(FindElementInCollection\w+\(allWebElements, )?ConfigurationRequest\.(\w+)(, ""value"", ""(\d)"")?"))
                {
                    // Group 2 is the field name; the field must be public and static, and its
                    // string value is the input name. A radio match with value "1" requires
                    // name="..." value="1" in exactly that order and spacing, since the page is
                    // searched as plain text.
                    string name = (string)typeof(ConfigurationRequest).GetField(key.Groups[2].Value).GetValue(null);
                    string element = key.Groups[1].Success
                        ? "name=\"" + name + "\" value=\"" + key.Groups[4].Value + "\""
                        : "name=\"" + name + "\"";
                    if (!html.Contains(element))
                        missing.Add(element);
                }
            }
            // Every miss is collected before asserting, so one run reports them all.
            Assert.Empty(missing);
        }

        [Fact]
        public void EveryPageButTheLoginHasTheLinksTheScreenSwaps()
        {
            foreach (string page in new[] { "general", "network", "port_serial", "port_network", "port_advanced", "save", "reboot" })
            {
                string html = Page(UI.Common.WEB_PATH_GENERAL.Replace("general", page));
                Assert.Contains("id=\"DeviceName\"", html);
                foreach (string link in new[] { "GeneralLink", "NetworkLink", "SaveLink" })
                    Assert.Contains("id=\"" + link + "\" class=\"linkbutton\"", html);
                for (int port = 1; port <= 8; port++)
                {
                    // Without Singleline, '.' stops at line ends, so each port's div and both of
                    // its links must be on one line, in this order.
                    Assert.Matches("id=\"divPort_" + port + "\".*id=\"Port_Serial" + port + "\" class=\"linkbutton\".*id=\"Port_Network" + port + "\" class=\"linkbutton\"", html);
                }
            }
            // The login page is exempt from the link checks and must instead call Logging; the
            // save page must lead to reboot.html, and the reboot page must call RefreshPage.
            string login = Page(UI.Common.WEB_PATH_TO_LOGIN);
            Assert.Contains("window.external.Logging(", login);
            Assert.Contains("id=\"DeviceInfo\"", login);
            Assert.Contains("go('reboot.html')", Page(UI.Common.WEB_PATH_SAVE));
            Assert.Contains("window.external.RefreshPage()", Page(UI.Common.WEB_PATH_SAVE.Replace("save", "reboot")));
        }
    }
}
