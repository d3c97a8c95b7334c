#pragma warning disable 1591

#region Designer generated code

namespace CurlDistance.Droid {
    public partial class Resource {
        
        public partial class Style {
            
            /// <summary>
            /// Runs once before any member of Style is first used, so id values are refreshed from
            /// the runtime first.
            /// </summary>
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            /// <summary>
            /// Private so Style is never instantiated; it only holds static entries.
            /// </summary>
            private Style() {
            }
        }
    }
}

#endregion
#pragma warning restore 1591
