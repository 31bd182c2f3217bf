/*
 * Looks up localized text in the "PrideZa.Core" resource dictionaries by building a
 * LocTextExtension from a bundle name and a key, then resolving it. The lookup runs inside a
 * synchronous Dispatcher.Invoke on the application's dispatcher, so the captured result is set
 * before each method returns. The second overload also passes format arguments as format segments.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using WPFLocalizeExtension.Extensions;

namespace PrideZa
{
    public class I18nUtils
    {
        public static string GetString(string bundle, string key)
        {
            string translated = string.Empty;

            // Invoke blocks until the lambda has run, so the captured translated value is already
            // assigned when the method returns it.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    var loc = new LocTextExtension
                                  {
                                      Assembly = "PrideZa.Core",
                                      Dict = bundle,
                                      Key = key
                                  };

                    loc.ResolveLocalizedValue(out translated);
                }));

            return translated;
        }

        public static string GetString(string bundle, string key, params string[] formatArguments)
        {
            string translated = string.Empty;

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                var loc = new LocTextExtension
                {
                    Assembly = "PrideZa.Core",
                    Dict = bundle,
                    Key = key
                };

                // Only the first five arguments are used. For example, six arguments fill segments
                // one to five and the sixth is dropped, while zero arguments leave every segment
                // unset.
                var fCount = formatArguments.Length;
                if (fCount > 0)
                {
                    loc.FormatSegment1 = formatArguments[0];
                    if (fCount > 1)
                    {
                        loc.FormatSegment2 = formatArguments[1];
                        if (fCount > 2)
                        {
                            loc.FormatSegment3 = formatArguments[2];
                            if (fCount > 3)
                            {
                                loc.FormatSegment4 = formatArguments[3];
                                if (fCount > 4)
                                {
                                    loc.FormatSegment5 = formatArguments[4];
                                }
                            }
                        }
                    }

                }

                loc.ResolveLocalizedValue(out translated);
            }));

            return translated;
        }
    }
}
