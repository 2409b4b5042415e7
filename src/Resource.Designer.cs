namespace ElnoZa {
	
	
	public partial class Resource {
		public partial class Drawable {
			
			// aapt resource value: 0x7f070000
			public const int botones = 2131165184;
			
			// aapt resource value: 0x7f070001
			public const int btnAladino = 2131165185;
			
			// aapt resource value: 0x7f070002
			public const int buttonshape = 2131165186;
			
			// aapt resource value: 0x7f070003
			public const int logoComercial = 2131165187;
			
			// aapt resource value: 0x7f070004
			public const int logoEmpresa = 2131165188;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Id {
			
			// aapt resource value: 0x7f080000
			public const int Head1 = 2131230720;
			
			// aapt resource value: 0x7f080001
			public const int Head2 = 2131230721;
			
			// aapt resource value: 0x7f080002
			public const int btnCancela = 2131230722;
			
			// aapt resource value: 0x7f080003
			public const int btnConfirma = 2131230723;
			
			// aapt resource value: 0x7f080004
			public const int btnConsultaStock = 2131230724;
			
			// aapt resource value: 0x7f080005
			public const int btnControlaPedidos = 2131230725;
			
			// aapt resource value: 0x7f080006
			public const int btnItem = 2131230726;
			
			// aapt resource value: 0x7f080007
			public const int btnLogIn = 2131230727;
			
			// aapt resource value: 0x7f080008
			public const int btnPreparaPedidos = 2131230728;
			
			// aapt resource value: 0x7f080009
			public const int btnScan = 2131230729;
			
			// aapt resource value: 0x7f08000a
			public const int btn_Cancela = 2131230730;
			
			// aapt resource value: 0x7f08000b
			public const int btn_Confirma = 2131230731;
			
			// aapt resource value: 0x7f08000c
			public const int cameraPreview = 2131230732;
			
			// aapt resource value: 0x7f08000d
			public const int chkRechazo = 2131230733;
			
			// aapt resource value: 0x7f08000e
			public const int glDetalle = 2131230734;
			
			// aapt resource value: 0x7f08000f
			public const int glUbicacion = 2131230735;
			
			// aapt resource value: 0x7f080010
			public const int gldetalle = 2131230736;
			
			// aapt resource value: 0x7f080011
			public const int id_CodBar = 2131230737;
			
			// aapt resource value: 0x7f080012
			public const int id_aleer = 2131230738;
			
			// aapt resource value: 0x7f080013
			public const int imgLogoEmpresa = 2131230739;
			
			// aapt resource value: 0x7f080014
			public const int imgLogoSicom = 2131230740;
			
			// aapt resource value: 0x7f080015
			public const int layPrincipal = 2131230741;
			
			// aapt resource value: 0x7f080016
			public const int lblAdicionales = 2131230742;
			
			// aapt resource value: 0x7f080017
			public const int lblAleer = 2131230743;
			
			// aapt resource value: 0x7f080018
			public const int lblBultos = 2131230744;
			
			// aapt resource value: 0x7f080019
			public const int lblCliente = 2131230745;
			
			// aapt resource value: 0x7f08001a
			public const int lblDescriProd = 2131230746;
			
			// aapt resource value: 0x7f08001b
			public const int lblMensaje = 2131230747;
			
			// aapt resource value: 0x7f08001c
			public const int lblNroPedido = 2131230748;
			
			// aapt resource value: 0x7f08001d
			public const int lblObservaciones = 2131230749;
			
			// aapt resource value: 0x7f08001e
			public const int lblProductos = 2131230750;
			
			// aapt resource value: 0x7f08001f
			public const int lblRubroCodigo = 2131230751;
			
			// aapt resource value: 0x7f080020
			public const int lblStock = 2131230752;
			
			// aapt resource value: 0x7f080021
			public const int lblTitulo = 2131230753;
			
			// aapt resource value: 0x7f080022
			public const int lblUbiPedido = 2131230754;
			
			// aapt resource value: 0x7f080023
			public const int lblUbicacion = 2131230755;
			
			// aapt resource value: 0x7f080024
			public const int lblValidacion = 2131230756;
			
			// aapt resource value: 0x7f080025
			public const int lbl_Pendiente = 2131230757;
			
			// aapt resource value: 0x7f080026
			public const int rbCliente = 2131230758;
			
			// aapt resource value: 0x7f080027
			public const int rbFecha = 2131230759;
			
			// aapt resource value: 0x7f080028
			public const int rbPedido = 2131230760;
			
			// aapt resource value: 0x7f080029
			public const int rgOrden = 2131230761;
			
			// aapt resource value: 0x7f08002a
			public const int spnRack = 2131230762;
			
			// aapt resource value: 0x7f08002b
			public const int txtBultos = 2131230763;
			
			// aapt resource value: 0x7f08002c
			public const int txtCodbar = 2131230764;
			
			// aapt resource value: 0x7f08002d
			public const int txtPass = 2131230765;
			
			// aapt resource value: 0x7f08002e
			public const int txtRechazo = 2131230766;
			
			// aapt resource value: 0x7f08002f
			public const int txtResult = 2131230767;
			
			// aapt resource value: 0x7f080030
			public const int txtUbiPedido = 2131230768;
			
			// aapt resource value: 0x7f080031
			public const int txtUsuario = 2131230769;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7f0b0000
			public const int LogIn = 2131427328;
			
			// aapt resource value: 0x7f0b0001
			public const int MenuPrincipal = 2131427329;
			
			// aapt resource value: 0x7f0b0002
			public const int PreparaPedido = 2131427330;
			
			// aapt resource value: 0x7f0b0003
			public const int ProductoSeleccionado = 2131427331;
			
			// aapt resource value: 0x7f0b0004
			public const int ScanCodbar = 2131427332;
			
			// aapt resource value: 0x7f0b0005
			public const int activity_control = 2131427333;
			
			// aapt resource value: 0x7f0b0006
			public const int activity_envia_control = 2131427334;
			
			// aapt resource value: 0x7f0b0007
			public const int activity_stock = 2131427335;
			
			// aapt resource value: 0x7f0b0008
			public const int controlaPedido = 2131427336;
			
			// aapt resource value: 0x7f0b0009
			public const int preparaPedido = 2131427337;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Mipmap {
			
			// aapt resource value: 0x7f0d0000
			public const int ic_advertencia = 2131558400;
			
			// aapt resource value: 0x7f0d0001
			public const int ic_error = 2131558401;
			
			// aapt resource value: 0x7f0d0002
			public const int ic_informacion = 2131558402;
			
			static Mipmap() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap() {
			}
		}
		
		public partial class Style {
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public partial class Styleable {
			
			public static int[] ActionBar;
			
			public static int[] ActionBarLayout;
			
			public static int[] ActionMenuItemView;
			
			public static int[] ActionMenuView;
			
			public static int[] ActionMode;
			
			public static int[] ActivityChooserView;
			
			public static int[] AlertDialog;
			
			public static int[] AnimatedStateListDrawableCompat;
			
			public static int[] AnimatedStateListDrawableItem;
			
			public static int[] AnimatedStateListDrawableTransition;
			
			public static int[] AppBarLayout;
			
			public static int[] AppBarLayoutStates;
			
			public static int[] AppBarLayout_Layout;
			
			public static int[] AppCompatImageView;
			
			public static int[] AppCompatSeekBar;
			
			public static int[] AppCompatTextHelper;
			
			public static int[] AppCompatTextView;
			
			public static int[] AppCompatTheme;
			
			public static int[] BottomAppBar;
			
			public static int[] BottomNavigationView;
			
			public static int[] BottomSheetBehavior_Layout;
			
			public static int[] ButtonBarLayout;
			
			public static int[] Capability;
			
			public static int[] CardView;
			
			public static int[] Chip;
			
			public static int[] ChipGroup;
			
			public static int[] CollapsingToolbarLayout;
			
			public static int[] CollapsingToolbarLayout_Layout;
			
			public static int[] ColorStateListItem;
			
			public static int[] CompoundButton;
			
			public static int[] CoordinatorLayout;
			
			public static int[] CoordinatorLayout_Layout;
			
			public static int[] DesignTheme;
			
			public static int[] DrawerArrowToggle;
			
			public static int[] DrawerLayout;
			
			public static int[] FloatingActionButton;
			
			public static int[] FloatingActionButton_Behavior_Layout;
			
			public static int[] FlowLayout;
			
			public static int[] FontFamily;
			
			public static int[] FontFamilyFont;
			
			public static int[] ForegroundLinearLayout;
			
			public static int[] Fragment;
			
			public static int[] FragmentContainerView;
			
			public static int[] GradientColor;
			
			public static int[] GradientColorItem;
			
			public static int[] LinearLayoutCompat;
			
			public static int[] LinearLayoutCompat_Layout;
			
			public static int[] ListPopupWindow;
			
			public static int[] LoadingImageView;
			
			public static int[] MaterialButton;
			
			public static int[] MaterialCardView;
			
			public static int[] MaterialComponentsTheme;
			
			public static int[] MenuGroup;
			
			public static int[] MenuItem;
			
			public static int[] MenuView;
			
			public static int[] NavigationView;
			
			public static int[] PopupWindow;
			
			public static int[] PopupWindowBackgroundState;
			
			public static int[] RecycleListView;
			
			public static int[] RecyclerView;
			
			public static int[] ScrimInsetsFrameLayout;
			
			public static int[] ScrollingViewBehavior_Layout;
			
			public static int[] SearchView;
			
			public static int[] SignInButton;
			
			public static int[] Snackbar;
			
			public static int[] SnackbarLayout;
			
			public static int[] Spinner;
			
			public static int[] StateListDrawable;
			
			public static int[] StateListDrawableItem;
			
			public static int[] SwitchCompat;
			
			public static int[] TabItem;
			
			public static int[] TabLayout;
			
			public static int[] TextAppearance;
			
			public static int[] TextInputLayout;
			
			public static int[] ThemeEnforcement;
			
			public static int[] Toolbar;
			
			public static int[] View;
			
			public static int[] ViewBackgroundHelper;
			
			public static int[] ViewStubCompat;
		}
	}
}
