/*
 * Android resource ID constants are grouped into nested classes, whose static constructors call
 * ResourceIdManager.UpdateIdValues when each class initializes, while warning 1591 about missing
 * XML docs is suppressed for these public members.
 */
#pragma warning disable 1591

namespace Obverio.App.Banca
{
	public partial class Resource
	{
		public partial class Attribute
		{
			static Attribute()
			{
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// A private constructor stops these holder classes from being instantiated.
			/// </summary>
			private Attribute()
			{
			}
		}
		
		public class Boolean
		{
			// aapt resource value: 0x7f050000
			public const int abc_action_bar_embed_tabs = 2131034112;
			
			// aapt resource value: 0x7f050001
			public const int abc_config_actionMenuItemAllCaps = 2131034113;
			
			// aapt resource value: 0x7f050002
			public const int mtrl_btn_textappearance_all_caps = 2131034114;
			
			static Boolean()
			{
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Boolean()
			{
			}
		}
	}
}
#pragma warning restore 1591
