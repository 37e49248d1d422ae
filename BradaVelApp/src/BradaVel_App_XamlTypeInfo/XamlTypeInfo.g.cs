namespace BradaVel.App.BradaVel_App_XamlTypeInfo
{
    using global::Microsoft.UI.Xaml;
    using global::Microsoft.UI.Xaml.Data;
    using global::Microsoft.UI.Xaml.Media;
    using global::System;
    using global::System.Collections.Generic;
    using global::Microsoft.UI;
    using global::Microsoft.UI.Xaml.Controls;
    using global::Microsoft.UI.Xaml.Controls.Primitives;
    using global::Microsoft.UI.Xaml.Markup;
    using global::Microsoft.UI.Text;
    using global::Microsoft.UI.Xaml.Automation;
    using global::Microsoft.UI.Xaml.Automation.Peers;
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal partial class XamlTypeInfoProvider
    {
        
        public global::Microsoft.UI.Xaml.Markup.IXamlType GetXamlTypeByType(System.Type type)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType;
            lock (_xamlTypeCacheByType)
            {
                if (_xamlTypeCacheByType.TryGetValue(type, out xamlType))
                {
                    return xamlType;
                }
                var typeIndex = LookupTypeIndexByType(type);
                if (typeIndex != -1)
                {
                    xamlType = CreateXamlType(typeIndex);
                }
                var userType = xamlType as XamlUserType;
                if (xamlType == null || userType != null && userType.IsReturnTypeStub && !userType.IsLocalType)
                {
                    var metaDataProviderIndirectSource = 
                        CheckOtherMetadataProvidersForType(type);
                    if (metaDataProviderIndirectSource != null)
                    {
                        if (metaDataProviderIndirectSource.IsConstructible || xamlType == null)
                        {
                            xamlType = metaDataProviderIndirectSource;
                        }
                    }
                }
                if (xamlType != null)
                {
                    _xamlTypeCacheByName.Add(xamlType.FullName, xamlType);
                    _xamlTypeCacheByType.Add(xamlType.UnderlyingType, xamlType);
                }
            }
            return xamlType;
            
        }
        
        public global::Microsoft.UI.Xaml.Markup.IXamlType GetXamlTypeByName(string typeName)
        {
            if (typeName == null || typeName == String.Empty)
            {
                return null;
            }
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType;
            lock (_xamlTypeCacheByType)
            {
                if (_xamlTypeCacheByName.TryGetValue(typeName, out xamlType))
                {
                    return xamlType;
                }
                var typeIndex = LookupTypeIndexByName(typeName);
                if (typeIndex != -1)
                {
                    xamlType = CreateXamlType(typeIndex);
                }
                var userType = xamlType as XamlUserType;
                if (xamlType == null || userType != null && userType.IsReturnTypeStub && !userType.IsLocalType)
                {
                    var metaDataProviderIndirectSource = 
                        CheckOtherMetadataProvidersForName(typeName);
                    if (metaDataProviderIndirectSource != null)
                    {
                        if (metaDataProviderIndirectSource.IsConstructible || xamlType == null)
                        {
                            xamlType = metaDataProviderIndirectSource;
                        }
                    }
                }
                if (xamlType != null)
                {
                    _xamlTypeCacheByName.Add(xamlType.FullName, xamlType);
                    _xamlTypeCacheByType.Add(xamlType.UnderlyingType, xamlType);
                }
            }
            return xamlType;
        }
        
        public global::Microsoft.UI.Xaml.Markup.IXamlMember GetMemberByLongName(string longMemberName)
        {
            if (longMemberName == null || longMemberName == String.Empty)
            {
                return null;
            }
            global::Microsoft.UI.Xaml.Markup.IXamlMember xamlMember;
            lock (_xamlMembers)
            {
                if (_xamlMembers.TryGetValue(longMemberName, out xamlMember))
                {
                    return xamlMember;
                }
                xamlMember = CreateXamlMember(longMemberName);
                if (xamlMember != null)
                {
                    _xamlMembers.Add(longMemberName, xamlMember);
                }
            }
            return xamlMember;
        }
        
#pragma warning disable 0169
        //
        // Name table
        //

        private void InitTypeTables()
        {
            _typeNameTable = new string[63];
            _typeTable = new System.Type[63];
                
            _typeNameTable[0] = "Microsoft.UI.Xaml.Controls.XamlControlsResources";
            _typeTable[0] = typeof(global::Microsoft.UI.Xaml.Controls.XamlControlsResources);

            _typeNameTable[1] = "Microsoft.UI.Xaml.ResourceDictionary";
            _typeTable[1] = typeof(global::Microsoft.UI.Xaml.ResourceDictionary);

            _typeNameTable[2] = "Object";
            _typeTable[2] = typeof(global::System.Object);

            _typeNameTable[3] = "Boolean";
            _typeTable[3] = typeof(global::System.Boolean);

            _typeNameTable[4] = "BradaVel.App.MainWindow";
            _typeTable[4] = typeof(global::BradaVel.App.MainWindow);

            _typeNameTable[5] = "Microsoft.UI.Xaml.Window";
            _typeTable[5] = typeof(global::Microsoft.UI.Xaml.Window);

            _typeNameTable[6] = "BradaVel.App.ShellPage";
            _typeTable[6] = typeof(global::BradaVel.App.ShellPage);

            _typeNameTable[7] = "Microsoft.UI.Xaml.Controls.Page";
            _typeTable[7] = typeof(global::Microsoft.UI.Xaml.Controls.Page);

            _typeNameTable[8] = "Microsoft.UI.Xaml.Controls.UserControl";
            _typeTable[8] = typeof(global::Microsoft.UI.Xaml.Controls.UserControl);

            _typeNameTable[9] = "Windows.UI.Color";
            _typeTable[9] = typeof(global::Windows.UI.Color);

            _typeNameTable[10] = "System.ValueType";
            _typeTable[10] = typeof(global::System.ValueType);

            _typeNameTable[11] = "Byte";
            _typeTable[11] = typeof(global::System.Byte);

            _typeNameTable[12] = "Microsoft.UI.Xaml.Controls.InfoBar";
            _typeTable[12] = typeof(global::Microsoft.UI.Xaml.Controls.InfoBar);

            _typeNameTable[13] = "Microsoft.UI.Xaml.Controls.Control";
            _typeTable[13] = typeof(global::Microsoft.UI.Xaml.Controls.Control);

            _typeNameTable[14] = "Microsoft.UI.Xaml.Controls.InfoBarSeverity";
            _typeTable[14] = typeof(global::Microsoft.UI.Xaml.Controls.InfoBarSeverity);

            _typeNameTable[15] = "System.Enum";
            _typeTable[15] = typeof(global::System.Enum);

            _typeNameTable[16] = "Microsoft.UI.Xaml.Controls.Primitives.ButtonBase";
            _typeTable[16] = typeof(global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase);

            _typeNameTable[17] = "System.Windows.Input.ICommand";
            _typeTable[17] = typeof(global::System.Windows.Input.ICommand);

            _typeNameTable[18] = "Microsoft.UI.Xaml.Style";
            _typeTable[18] = typeof(global::Microsoft.UI.Xaml.Style);

            _typeNameTable[19] = "Microsoft.UI.Xaml.DataTemplate";
            _typeTable[19] = typeof(global::Microsoft.UI.Xaml.DataTemplate);

            _typeNameTable[20] = "Microsoft.UI.Xaml.Controls.IconSource";
            _typeTable[20] = typeof(global::Microsoft.UI.Xaml.Controls.IconSource);

            _typeNameTable[21] = "String";
            _typeTable[21] = typeof(global::System.String);

            _typeNameTable[22] = "Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings";
            _typeTable[22] = typeof(global::Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings);

            _typeNameTable[23] = "Microsoft.UI.Xaml.DependencyObject";
            _typeTable[23] = typeof(global::Microsoft.UI.Xaml.DependencyObject);

            _typeNameTable[24] = "BradaVel.App.Controls.MetricTraceChart";
            _typeTable[24] = typeof(global::BradaVel.App.Controls.MetricTraceChart);

            _typeNameTable[25] = "Microsoft.UI.Xaml.Controls.Grid";
            _typeTable[25] = typeof(global::Microsoft.UI.Xaml.Controls.Grid);

            _typeNameTable[26] = "Microsoft.UI.Xaml.Controls.Panel";
            _typeTable[26] = typeof(global::Microsoft.UI.Xaml.Controls.Panel);

            _typeNameTable[27] = "BradaVel.App.Controls.RideTraceChart";
            _typeTable[27] = typeof(global::BradaVel.App.Controls.RideTraceChart);

            _typeNameTable[28] = "Int32";
            _typeTable[28] = typeof(global::System.Int32);

            _typeNameTable[29] = "BradaVel.App.Controls.RouteSketchChart";
            _typeTable[29] = typeof(global::BradaVel.App.Controls.RouteSketchChart);

            _typeNameTable[30] = "Microsoft.UI.Xaml.Controls.Canvas";
            _typeTable[30] = typeof(global::Microsoft.UI.Xaml.Controls.Canvas);

            _typeNameTable[31] = "BradaVel.App.Controls.WorkoutProfileChart";
            _typeTable[31] = typeof(global::BradaVel.App.Controls.WorkoutProfileChart);

            _typeNameTable[32] = "Double";
            _typeTable[32] = typeof(global::System.Double);

            _typeNameTable[33] = "BradaVel.App.Views.CoachPage";
            _typeTable[33] = typeof(global::BradaVel.App.Views.CoachPage);

            _typeNameTable[34] = "BradaVel.App.Controls.CourseProfileChart";
            _typeTable[34] = typeof(global::BradaVel.App.Controls.CourseProfileChart);

            _typeNameTable[35] = "BradaVel.App.Views.CourseRidePage";
            _typeTable[35] = typeof(global::BradaVel.App.Views.CourseRidePage);

            _typeNameTable[36] = "BradaVel.App.Views.CoursesPage";
            _typeTable[36] = typeof(global::BradaVel.App.Views.CoursesPage);

            _typeNameTable[37] = "BradaVel.App.Views.DebugPage";
            _typeTable[37] = typeof(global::BradaVel.App.Views.DebugPage);

            _typeNameTable[38] = "BradaVel.App.Views.DevicesPage";
            _typeTable[38] = typeof(global::BradaVel.App.Views.DevicesPage);

            _typeNameTable[39] = "Microsoft.UI.Xaml.Controls.NumberBox";
            _typeTable[39] = typeof(global::Microsoft.UI.Xaml.Controls.NumberBox);

            _typeNameTable[40] = "Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode";
            _typeTable[40] = typeof(global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode);

            _typeNameTable[41] = "Windows.Globalization.NumberFormatting.INumberFormatter2";
            _typeTable[41] = typeof(global::Windows.Globalization.NumberFormatting.INumberFormatter2);

            _typeNameTable[42] = "Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase";
            _typeTable[42] = typeof(global::Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase);

            _typeNameTable[43] = "Microsoft.UI.Xaml.Media.SolidColorBrush";
            _typeTable[43] = typeof(global::Microsoft.UI.Xaml.Media.SolidColorBrush);

            _typeNameTable[44] = "Microsoft.UI.Xaml.TextReadingOrder";
            _typeTable[44] = typeof(global::Microsoft.UI.Xaml.TextReadingOrder);

            _typeNameTable[45] = "Microsoft.UI.Xaml.Controls.NumberBoxValidationMode";
            _typeTable[45] = typeof(global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode);

            _typeNameTable[46] = "BradaVel.App.Views.FirstRunPage";
            _typeTable[46] = typeof(global::BradaVel.App.Views.FirstRunPage);

            _typeNameTable[47] = "BradaVel.App.Views.HistoryPage";
            _typeTable[47] = typeof(global::BradaVel.App.Views.HistoryPage);

            _typeNameTable[48] = "BradaVel.App.Controls.WeekBarsChart";
            _typeTable[48] = typeof(global::BradaVel.App.Controls.WeekBarsChart);

            _typeNameTable[49] = "BradaVel.App.Controls.FormOutlookChart";
            _typeTable[49] = typeof(global::BradaVel.App.Controls.FormOutlookChart);

            _typeNameTable[50] = "BradaVel.App.Views.HomePage";
            _typeTable[50] = typeof(global::BradaVel.App.Views.HomePage);

            _typeNameTable[51] = "BradaVel.App.Views.LibraryPage";
            _typeTable[51] = typeof(global::BradaVel.App.Views.LibraryPage);

            _typeNameTable[52] = "Microsoft.UI.Xaml.Controls.ProgressRing";
            _typeTable[52] = typeof(global::Microsoft.UI.Xaml.Controls.ProgressRing);

            _typeNameTable[53] = "Microsoft.UI.Xaml.Controls.ProgressRingTemplateSettings";
            _typeTable[53] = typeof(global::Microsoft.UI.Xaml.Controls.ProgressRingTemplateSettings);

            _typeNameTable[54] = "BradaVel.App.Views.LoginPage";
            _typeTable[54] = typeof(global::BradaVel.App.Views.LoginPage);

            _typeNameTable[55] = "BradaVel.App.Views.PlanPage";
            _typeTable[55] = typeof(global::BradaVel.App.Views.PlanPage);

            _typeNameTable[56] = "BradaVel.App.Views.PlanWizardPage";
            _typeTable[56] = typeof(global::BradaVel.App.Views.PlanWizardPage);

            _typeNameTable[57] = "BradaVel.App.Views.RideDetailPage";
            _typeTable[57] = typeof(global::BradaVel.App.Views.RideDetailPage);

            _typeNameTable[58] = "BradaVel.App.Views.RidePage";
            _typeTable[58] = typeof(global::BradaVel.App.Views.RidePage);

            _typeNameTable[59] = "BradaVel.App.Views.SettingsPage";
            _typeTable[59] = typeof(global::BradaVel.App.Views.SettingsPage);

            _typeNameTable[60] = "BradaVel.App.Views.SimSummaryPage";
            _typeTable[60] = typeof(global::BradaVel.App.Views.SimSummaryPage);

            _typeNameTable[61] = "Microsoft.UI.Xaml.Controls.TreeViewNode";
            _typeTable[61] = typeof(global::Microsoft.UI.Xaml.Controls.TreeViewNode);

            _typeNameTable[62] = "System.Collections.Generic.IList`1<Microsoft.UI.Xaml.Controls.TreeViewNode>";
            _typeTable[62] = typeof(global::System.Collections.Generic.IList<global::Microsoft.UI.Xaml.Controls.TreeViewNode>);

        }
        //
        // Type Lookup by name. 
        //
        private int LookupTypeIndexByName(string typeName)
        {
            if (_typeNameTable is null)
            {
                InitTypeTables();
            }
            for (int i = 0; i < _typeNameTable.Length; i++)
            {
                if (string.CompareOrdinal(_typeNameTable[i], typeName) == 0)
                {
                    return i;
                }
            }
            return -1;
        }
        //
        // Type Lookup by type. 
        //
        private int LookupTypeIndexByType(System.Type type)
        {
            if (_typeTable is null)
            {
                InitTypeTables();
            }
            for (int i = 0; i < _typeTable.Length; i++)
            {
                if (type == _typeTable[i])
                {
                    return i;
                }
            }
            return -1;
        }
        //
        // Type activations. 
        //
        object Activate_0_XamlControlsResources() { return new global::Microsoft.UI.Xaml.Controls.XamlControlsResources(); }
        object Activate_4_MainWindow() { return new global::BradaVel.App.MainWindow();}
        object Activate_6_ShellPage() { return new global::BradaVel.App.ShellPage();}
        object Activate_12_InfoBar() { return new global::Microsoft.UI.Xaml.Controls.InfoBar();}
        object Activate_22_InfoBarTemplateSettings() { return new global::Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings(); }
        object Activate_24_MetricTraceChart() { return new global::BradaVel.App.Controls.MetricTraceChart();}
        object Activate_27_RideTraceChart() { return new global::BradaVel.App.Controls.RideTraceChart();}
        object Activate_29_RouteSketchChart() { return new global::BradaVel.App.Controls.RouteSketchChart();}
        object Activate_31_WorkoutProfileChart() { return new global::BradaVel.App.Controls.WorkoutProfileChart();}
        object Activate_33_CoachPage() { return new global::BradaVel.App.Views.CoachPage();}
        object Activate_34_CourseProfileChart() { return new global::BradaVel.App.Controls.CourseProfileChart();}
        object Activate_35_CourseRidePage() { return new global::BradaVel.App.Views.CourseRidePage();}
        object Activate_36_CoursesPage() { return new global::BradaVel.App.Views.CoursesPage();}
        object Activate_37_DebugPage() { return new global::BradaVel.App.Views.DebugPage();}
        object Activate_38_DevicesPage() { return new global::BradaVel.App.Views.DevicesPage();}
        object Activate_39_NumberBox() { return new global::Microsoft.UI.Xaml.Controls.NumberBox();}
        object Activate_46_FirstRunPage() { return new global::BradaVel.App.Views.FirstRunPage();}
        object Activate_47_HistoryPage() { return new global::BradaVel.App.Views.HistoryPage();}
        object Activate_48_WeekBarsChart() { return new global::BradaVel.App.Controls.WeekBarsChart();}
        object Activate_49_FormOutlookChart() { return new global::BradaVel.App.Controls.FormOutlookChart();}
        object Activate_50_HomePage() { return new global::BradaVel.App.Views.HomePage();}
        object Activate_51_LibraryPage() { return new global::BradaVel.App.Views.LibraryPage();}
        object Activate_52_ProgressRing() { return new global::Microsoft.UI.Xaml.Controls.ProgressRing();}
        object Activate_54_LoginPage() { return new global::BradaVel.App.Views.LoginPage();}
        object Activate_55_PlanPage() { return new global::BradaVel.App.Views.PlanPage();}
        object Activate_56_PlanWizardPage() { return new global::BradaVel.App.Views.PlanWizardPage();}
        object Activate_57_RideDetailPage() { return new global::BradaVel.App.Views.RideDetailPage();}
        object Activate_58_RidePage() { return new global::BradaVel.App.Views.RidePage();}
        object Activate_59_SettingsPage() { return new global::BradaVel.App.Views.SettingsPage();}
        object Activate_60_SimSummaryPage() { return new global::BradaVel.App.Views.SimSummaryPage();}
        object Activate_61_TreeViewNode() { return new global::Microsoft.UI.Xaml.Controls.TreeViewNode();}
        //
        // Static initializations.
        //
        void StaticInitializer_0_XamlControlsResources() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.XamlControlsResources).TypeHandle); }
        void StaticInitializer_4_MainWindow() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.MainWindow).TypeHandle); }
        void StaticInitializer_6_ShellPage() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.ShellPage).TypeHandle); }
        void StaticInitializer_9_Color() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Windows.UI.Color).TypeHandle); }
        void StaticInitializer_10_ValueType() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.ValueType).TypeHandle); }
        void StaticInitializer_11_Byte() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Byte).TypeHandle); }
        void StaticInitializer_12_InfoBar() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.InfoBar).TypeHandle); }
        void StaticInitializer_14_InfoBarSeverity() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.InfoBarSeverity).TypeHandle); }
        void StaticInitializer_15_Enum() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Enum).TypeHandle); }
        void StaticInitializer_17_ICommand() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Windows.Input.ICommand).TypeHandle); }
        void StaticInitializer_22_InfoBarTemplateSettings() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings).TypeHandle); }
        void StaticInitializer_24_MetricTraceChart() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Controls.MetricTraceChart).TypeHandle); }
        void StaticInitializer_27_RideTraceChart() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Controls.RideTraceChart).TypeHandle); }
        void StaticInitializer_29_RouteSketchChart() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Controls.RouteSketchChart).TypeHandle); }
        void StaticInitializer_31_WorkoutProfileChart() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Controls.WorkoutProfileChart).TypeHandle); }
        void StaticInitializer_33_CoachPage() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Views.CoachPage).TypeHandle); }
        void StaticInitializer_34_CourseProfileChart() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Controls.CourseProfileChart).TypeHandle); }
        void StaticInitializer_35_CourseRidePage() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Views.CourseRidePage).TypeHandle); }
        void StaticInitializer_36_CoursesPage() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Views.CoursesPage).TypeHandle); }
        void StaticInitializer_37_DebugPage() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Views.DebugPage).TypeHandle); }
        void StaticInitializer_38_DevicesPage() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Views.DevicesPage).TypeHandle); }
        void StaticInitializer_39_NumberBox() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.NumberBox).TypeHandle); }
        void StaticInitializer_40_NumberBoxSpinButtonPlacementMode() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode).TypeHandle); }
        void StaticInitializer_41_INumberFormatter2() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Windows.Globalization.NumberFormatting.INumberFormatter2).TypeHandle); }
        void StaticInitializer_45_NumberBoxValidationMode() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode).TypeHandle); }
        void StaticInitializer_46_FirstRunPage() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Views.FirstRunPage).TypeHandle); }
        void StaticInitializer_47_HistoryPage() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Views.HistoryPage).TypeHandle); }
        void StaticInitializer_48_WeekBarsChart() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Controls.WeekBarsChart).TypeHandle); }
        void StaticInitializer_49_FormOutlookChart() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Controls.FormOutlookChart).TypeHandle); }
        void StaticInitializer_50_HomePage() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Views.HomePage).TypeHandle); }
        void StaticInitializer_51_LibraryPage() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Views.LibraryPage).TypeHandle); }
        void StaticInitializer_52_ProgressRing() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ProgressRing).TypeHandle); }
        void StaticInitializer_53_ProgressRingTemplateSettings() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ProgressRingTemplateSettings).TypeHandle); }
        void StaticInitializer_54_LoginPage() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Views.LoginPage).TypeHandle); }
        void StaticInitializer_55_PlanPage() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Views.PlanPage).TypeHandle); }
        void StaticInitializer_56_PlanWizardPage() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Views.PlanWizardPage).TypeHandle); }
        void StaticInitializer_57_RideDetailPage() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Views.RideDetailPage).TypeHandle); }
        void StaticInitializer_58_RidePage() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Views.RidePage).TypeHandle); }
        void StaticInitializer_59_SettingsPage() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Views.SettingsPage).TypeHandle); }
        void StaticInitializer_60_SimSummaryPage() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::BradaVel.App.Views.SimSummaryPage).TypeHandle); }
        void StaticInitializer_61_TreeViewNode() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TreeViewNode).TypeHandle); }
        void StaticInitializer_62_IList() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.Generic.IList<global::Microsoft.UI.Xaml.Controls.TreeViewNode>).TypeHandle); }
        //
        // AddToMap/Dictionary delegates.
        //
        void MapAdd_0_XamlControlsResources(object instance, object key, object item)
        {
            (( global::System.Collections.Generic.IDictionary<object, object>)instance).Add((object)key, (object)item);
        }
        //
        // AddToVector/Collection delegates.
        //
        void VectorAdd_62_IList(object instance, object item)
        {
            (( global::System.Collections.Generic.ICollection<global::Microsoft.UI.Xaml.Controls.TreeViewNode>)instance).Add((global::Microsoft.UI.Xaml.Controls.TreeViewNode)item);
        }
        //
        // CreateXamlType
        //
        global::Microsoft.UI.Xaml.Markup.IXamlType CreateXamlType(int typeIndex)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType = null;
            global::Microsoft.UI.Xaml.Markup.IXamlType baseType;
            global::Microsoft.UI.Xaml.Markup.IXamlType iKey1;
            global::Microsoft.UI.Xaml.Markup.IXamlType iKey2;
            global::Microsoft.UI.Xaml.Markup.IXamlType iItem1;
            string typeName = _typeNameTable[typeIndex];
            System.Type type = _typeTable[typeIndex];
            switch (typeIndex)
            {
                case 0:
                    var type_XamlControlsResources = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.ResourceDictionary"));
                    type_XamlControlsResources.Activator = Activate_0_XamlControlsResources;
                    type_XamlControlsResources.StaticInitializer = StaticInitializer_0_XamlControlsResources;
                    type_XamlControlsResources.DictionaryAdd = MapAdd_0_XamlControlsResources;
                    
                    type_XamlControlsResources.AddMemberName("UseCompactResources");
                    xamlType = type_XamlControlsResources;


                    break;

                case 1:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 2:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 3:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 4:
                    var type_MainWindow = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Window"));
                    type_MainWindow.Activator = Activate_4_MainWindow;
                    type_MainWindow.StaticInitializer = StaticInitializer_4_MainWindow;
                    type_MainWindow.SetIsLocalType();

                    xamlType = type_MainWindow;


                    break;

                case 5:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 6:
                    var type_ShellPage = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    type_ShellPage.Activator = Activate_6_ShellPage;
                    type_ShellPage.StaticInitializer = StaticInitializer_6_ShellPage;
                    type_ShellPage.SetIsLocalType();

                    xamlType = type_ShellPage;


                    break;

                case 7:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 8:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 9:
                    var type_Color = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                    type_Color.StaticInitializer = StaticInitializer_9_Color;
                    
                    type_Color.AddMemberName("A");
                    type_Color.AddMemberName("R");
                    type_Color.AddMemberName("G");
                    type_Color.AddMemberName("B");
                    xamlType = type_Color;


                    break;

                case 10:
                    var type_ValueType = new XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                    type_ValueType.StaticInitializer = StaticInitializer_10_ValueType;
                    xamlType = type_ValueType;


                    break;

                case 11:
                    var type_Byte = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                    type_Byte.StaticInitializer = StaticInitializer_11_Byte;
                    type_Byte.SetIsReturnTypeStub();
                    xamlType = type_Byte;


                    break;

                case 12:
                    var type_InfoBar = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    type_InfoBar.Activator = Activate_12_InfoBar;
                    type_InfoBar.StaticInitializer = StaticInitializer_12_InfoBar;
                    type_InfoBar.SetContentPropertyName("Microsoft.UI.Xaml.Controls.InfoBar.Content");
                    type_InfoBar.AddMemberName("Content");
                    type_InfoBar.AddMemberName("IsOpen");
                    type_InfoBar.AddMemberName("IsClosable");
                    type_InfoBar.AddMemberName("Severity");
                    type_InfoBar.AddMemberName("ActionButton");
                    type_InfoBar.AddMemberName("CloseButtonCommand");
                    type_InfoBar.AddMemberName("CloseButtonCommandParameter");
                    type_InfoBar.AddMemberName("CloseButtonStyle");
                    type_InfoBar.AddMemberName("ContentTemplate");
                    type_InfoBar.AddMemberName("IconSource");
                    type_InfoBar.AddMemberName("IsIconVisible");
                    type_InfoBar.AddMemberName("Message");
                    type_InfoBar.AddMemberName("TemplateSettings");
                    type_InfoBar.AddMemberName("Title");
                    xamlType = type_InfoBar;


                    break;

                case 13:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 14:
                    var type_InfoBarSeverity = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    type_InfoBarSeverity.StaticInitializer = StaticInitializer_14_InfoBarSeverity;
                    type_InfoBarSeverity.AddEnumValue("Informational", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Informational);
                    type_InfoBarSeverity.AddEnumValue("Success", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Success);
                    type_InfoBarSeverity.AddEnumValue("Warning", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Warning);
                    type_InfoBarSeverity.AddEnumValue("Error", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Error);
                    xamlType = type_InfoBarSeverity;


                    break;

                case 15:
                    var type_Enum = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                    type_Enum.StaticInitializer = StaticInitializer_15_Enum;
                    xamlType = type_Enum;


                    break;

                case 16:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 17:
                    var type_ICommand = new XamlUserType(this, typeName, type, null);
                    type_ICommand.StaticInitializer = StaticInitializer_17_ICommand;
                    type_ICommand.SetIsReturnTypeStub();
                    xamlType = type_ICommand;


                    break;

                case 18:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 19:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 20:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 21:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 22:
                    var type_InfoBarTemplateSettings = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    type_InfoBarTemplateSettings.StaticInitializer = StaticInitializer_22_InfoBarTemplateSettings;
                    type_InfoBarTemplateSettings.SetIsReturnTypeStub();
                    xamlType = type_InfoBarTemplateSettings;


                    break;

                case 23:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 24:
                    var type_MetricTraceChart = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Grid"));
                    type_MetricTraceChart.Activator = Activate_24_MetricTraceChart;
                    type_MetricTraceChart.StaticInitializer = StaticInitializer_24_MetricTraceChart;
                    type_MetricTraceChart.AddMemberName("Values");
                    type_MetricTraceChart.AddMemberName("ColorKey");
                    type_MetricTraceChart.SetIsLocalType();

                    xamlType = type_MetricTraceChart;


                    break;

                case 25:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 26:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 27:
                    var type_RideTraceChart = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Grid"));
                    type_RideTraceChart.Activator = Activate_27_RideTraceChart;
                    type_RideTraceChart.StaticInitializer = StaticInitializer_27_RideTraceChart;
                    type_RideTraceChart.AddMemberName("Samples");
                    type_RideTraceChart.AddMemberName("FtpWatts");
                    type_RideTraceChart.SetIsLocalType();

                    xamlType = type_RideTraceChart;


                    break;

                case 28:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 29:
                    var type_RouteSketchChart = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Canvas"));
                    type_RouteSketchChart.Activator = Activate_29_RouteSketchChart;
                    type_RouteSketchChart.StaticInitializer = StaticInitializer_29_RouteSketchChart;
                    type_RouteSketchChart.AddMemberName("Coordinates");
                    type_RouteSketchChart.SetIsLocalType();

                    xamlType = type_RouteSketchChart;


                    break;

                case 30:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 31:
                    var type_WorkoutProfileChart = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Grid"));
                    type_WorkoutProfileChart.Activator = Activate_31_WorkoutProfileChart;
                    type_WorkoutProfileChart.StaticInitializer = StaticInitializer_31_WorkoutProfileChart;
                    type_WorkoutProfileChart.AddMemberName("Workout");
                    type_WorkoutProfileChart.AddMemberName("CompletedFraction");
                    type_WorkoutProfileChart.SetIsLocalType();

                    xamlType = type_WorkoutProfileChart;


                    break;

                case 32:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 33:
                    var type_CoachPage = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    type_CoachPage.Activator = Activate_33_CoachPage;
                    type_CoachPage.StaticInitializer = StaticInitializer_33_CoachPage;
                    type_CoachPage.SetIsLocalType();

                    xamlType = type_CoachPage;


                    break;

                case 34:
                    var type_CourseProfileChart = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Grid"));
                    type_CourseProfileChart.Activator = Activate_34_CourseProfileChart;
                    type_CourseProfileChart.StaticInitializer = StaticInitializer_34_CourseProfileChart;
                    type_CourseProfileChart.AddMemberName("Preview");
                    type_CourseProfileChart.AddMemberName("CompletedFraction");
                    type_CourseProfileChart.SetIsLocalType();

                    xamlType = type_CourseProfileChart;


                    break;

                case 35:
                    var type_CourseRidePage = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    type_CourseRidePage.Activator = Activate_35_CourseRidePage;
                    type_CourseRidePage.StaticInitializer = StaticInitializer_35_CourseRidePage;
                    type_CourseRidePage.SetIsLocalType();

                    xamlType = type_CourseRidePage;


                    break;

                case 36:
                    var type_CoursesPage = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    type_CoursesPage.Activator = Activate_36_CoursesPage;
                    type_CoursesPage.StaticInitializer = StaticInitializer_36_CoursesPage;
                    type_CoursesPage.SetIsLocalType();

                    xamlType = type_CoursesPage;


                    break;

                case 37:
                    var type_DebugPage = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    type_DebugPage.Activator = Activate_37_DebugPage;
                    type_DebugPage.StaticInitializer = StaticInitializer_37_DebugPage;
                    type_DebugPage.SetIsLocalType();

                    xamlType = type_DebugPage;


                    break;

                case 38:
                    var type_DevicesPage = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    type_DevicesPage.Activator = Activate_38_DevicesPage;
                    type_DevicesPage.StaticInitializer = StaticInitializer_38_DevicesPage;
                    type_DevicesPage.SetIsLocalType();

                    xamlType = type_DevicesPage;


                    break;

                case 39:
                    var type_NumberBox = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    type_NumberBox.Activator = Activate_39_NumberBox;
                    type_NumberBox.StaticInitializer = StaticInitializer_39_NumberBox;
                    type_NumberBox.AddMemberName("Header");
                    type_NumberBox.AddMemberName("Minimum");
                    type_NumberBox.AddMemberName("Maximum");
                    type_NumberBox.AddMemberName("SpinButtonPlacementMode");
                    type_NumberBox.AddMemberName("AcceptsExpression");
                    type_NumberBox.AddMemberName("Description");
                    type_NumberBox.AddMemberName("HeaderTemplate");
                    type_NumberBox.AddMemberName("IsWrapEnabled");
                    type_NumberBox.AddMemberName("LargeChange");
                    type_NumberBox.AddMemberName("NumberFormatter");
                    type_NumberBox.AddMemberName("PlaceholderText");
                    type_NumberBox.AddMemberName("PreventKeyboardDisplayOnProgrammaticFocus");
                    type_NumberBox.AddMemberName("SelectionFlyout");
                    type_NumberBox.AddMemberName("SelectionHighlightColor");
                    type_NumberBox.AddMemberName("SmallChange");
                    type_NumberBox.AddMemberName("Text");
                    type_NumberBox.AddMemberName("TextReadingOrder");
                    type_NumberBox.AddMemberName("ValidationMode");
                    type_NumberBox.AddMemberName("Value");
                    xamlType = type_NumberBox;


                    break;

                case 40:
                    var type_NumberBoxSpinButtonPlacementMode = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    type_NumberBoxSpinButtonPlacementMode.StaticInitializer = StaticInitializer_40_NumberBoxSpinButtonPlacementMode;
                    type_NumberBoxSpinButtonPlacementMode.AddEnumValue("Hidden", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Hidden);
                    type_NumberBoxSpinButtonPlacementMode.AddEnumValue("Compact", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Compact);
                    type_NumberBoxSpinButtonPlacementMode.AddEnumValue("Inline", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Inline);
                    xamlType = type_NumberBoxSpinButtonPlacementMode;


                    break;

                case 41:
                    var type_INumberFormatter2 = new XamlUserType(this, typeName, type, null);
                    type_INumberFormatter2.StaticInitializer = StaticInitializer_41_INumberFormatter2;
                    type_INumberFormatter2.SetIsReturnTypeStub();
                    xamlType = type_INumberFormatter2;


                    break;

                case 42:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 43:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 44:
                    xamlType = new XamlSystemBaseType(typeName, type);
                    break;

                case 45:
                    var type_NumberBoxValidationMode = new XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                    type_NumberBoxValidationMode.StaticInitializer = StaticInitializer_45_NumberBoxValidationMode;
                    type_NumberBoxValidationMode.AddEnumValue("InvalidInputOverwritten", global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode.InvalidInputOverwritten);
                    type_NumberBoxValidationMode.AddEnumValue("Disabled", global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode.Disabled);
                    xamlType = type_NumberBoxValidationMode;


                    break;

                case 46:
                    var type_FirstRunPage = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    type_FirstRunPage.Activator = Activate_46_FirstRunPage;
                    type_FirstRunPage.StaticInitializer = StaticInitializer_46_FirstRunPage;
                    type_FirstRunPage.SetIsLocalType();

                    xamlType = type_FirstRunPage;


                    break;

                case 47:
                    var type_HistoryPage = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    type_HistoryPage.Activator = Activate_47_HistoryPage;
                    type_HistoryPage.StaticInitializer = StaticInitializer_47_HistoryPage;
                    type_HistoryPage.SetIsLocalType();

                    xamlType = type_HistoryPage;


                    break;

                case 48:
                    var type_WeekBarsChart = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Grid"));
                    type_WeekBarsChart.Activator = Activate_48_WeekBarsChart;
                    type_WeekBarsChart.StaticInitializer = StaticInitializer_48_WeekBarsChart;
                    type_WeekBarsChart.AddMemberName("Days");
                    type_WeekBarsChart.SetIsLocalType();

                    xamlType = type_WeekBarsChart;


                    break;

                case 49:
                    var type_FormOutlookChart = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Canvas"));
                    type_FormOutlookChart.Activator = Activate_49_FormOutlookChart;
                    type_FormOutlookChart.StaticInitializer = StaticInitializer_49_FormOutlookChart;
                    type_FormOutlookChart.AddMemberName("Points");
                    type_FormOutlookChart.SetIsLocalType();

                    xamlType = type_FormOutlookChart;


                    break;

                case 50:
                    var type_HomePage = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    type_HomePage.Activator = Activate_50_HomePage;
                    type_HomePage.StaticInitializer = StaticInitializer_50_HomePage;
                    type_HomePage.SetIsLocalType();

                    xamlType = type_HomePage;


                    break;

                case 51:
                    var type_LibraryPage = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    type_LibraryPage.Activator = Activate_51_LibraryPage;
                    type_LibraryPage.StaticInitializer = StaticInitializer_51_LibraryPage;
                    type_LibraryPage.SetIsLocalType();

                    xamlType = type_LibraryPage;


                    break;

                case 52:
                    var type_ProgressRing = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    type_ProgressRing.Activator = Activate_52_ProgressRing;
                    type_ProgressRing.StaticInitializer = StaticInitializer_52_ProgressRing;
                    type_ProgressRing.AddMemberName("IsActive");
                    type_ProgressRing.AddMemberName("IsIndeterminate");
                    type_ProgressRing.AddMemberName("Maximum");
                    type_ProgressRing.AddMemberName("Minimum");
                    type_ProgressRing.AddMemberName("TemplateSettings");
                    type_ProgressRing.AddMemberName("Value");
                    xamlType = type_ProgressRing;


                    break;

                case 53:
                    var type_ProgressRingTemplateSettings = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    type_ProgressRingTemplateSettings.StaticInitializer = StaticInitializer_53_ProgressRingTemplateSettings;
                    type_ProgressRingTemplateSettings.SetIsReturnTypeStub();
                    xamlType = type_ProgressRingTemplateSettings;


                    break;

                case 54:
                    var type_LoginPage = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    type_LoginPage.Activator = Activate_54_LoginPage;
                    type_LoginPage.StaticInitializer = StaticInitializer_54_LoginPage;
                    type_LoginPage.SetIsLocalType();

                    xamlType = type_LoginPage;


                    break;

                case 55:
                    var type_PlanPage = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    type_PlanPage.Activator = Activate_55_PlanPage;
                    type_PlanPage.StaticInitializer = StaticInitializer_55_PlanPage;
                    type_PlanPage.SetIsLocalType();

                    xamlType = type_PlanPage;


                    break;

                case 56:
                    var type_PlanWizardPage = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    type_PlanWizardPage.Activator = Activate_56_PlanWizardPage;
                    type_PlanWizardPage.StaticInitializer = StaticInitializer_56_PlanWizardPage;
                    type_PlanWizardPage.SetIsLocalType();

                    xamlType = type_PlanWizardPage;


                    break;

                case 57:
                    var type_RideDetailPage = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    type_RideDetailPage.Activator = Activate_57_RideDetailPage;
                    type_RideDetailPage.StaticInitializer = StaticInitializer_57_RideDetailPage;
                    type_RideDetailPage.SetIsLocalType();

                    xamlType = type_RideDetailPage;


                    break;

                case 58:
                    var type_RidePage = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    type_RidePage.Activator = Activate_58_RidePage;
                    type_RidePage.StaticInitializer = StaticInitializer_58_RidePage;
                    type_RidePage.SetIsLocalType();

                    xamlType = type_RidePage;


                    break;

                case 59:
                    var type_SettingsPage = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    type_SettingsPage.Activator = Activate_59_SettingsPage;
                    type_SettingsPage.StaticInitializer = StaticInitializer_59_SettingsPage;
                    type_SettingsPage.SetIsLocalType();

                    xamlType = type_SettingsPage;


                    break;

                case 60:
                    var type_SimSummaryPage = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    type_SimSummaryPage.Activator = Activate_60_SimSummaryPage;
                    type_SimSummaryPage.StaticInitializer = StaticInitializer_60_SimSummaryPage;
                    type_SimSummaryPage.SetIsLocalType();

                    xamlType = type_SimSummaryPage;


                    break;

                case 61:
                    var type_TreeViewNode = new XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    type_TreeViewNode.Activator = Activate_61_TreeViewNode;
                    type_TreeViewNode.StaticInitializer = StaticInitializer_61_TreeViewNode;
                    type_TreeViewNode.AddMemberName("Children");
                    type_TreeViewNode.AddMemberName("Content");
                    type_TreeViewNode.AddMemberName("Depth");
                    type_TreeViewNode.AddMemberName("HasChildren");
                    type_TreeViewNode.AddMemberName("HasUnrealizedChildren");
                    type_TreeViewNode.AddMemberName("IsExpanded");
                    type_TreeViewNode.AddMemberName("Parent");
                    type_TreeViewNode.SetIsBindable();
                    xamlType = type_TreeViewNode;


                    break;

                case 62:
                    var type_IList = new XamlUserType(this, typeName, type, null);
                    type_IList.StaticInitializer = StaticInitializer_62_IList;
                    type_IList.CollectionAdd = VectorAdd_62_IList;
                    type_IList.SetIsReturnTypeStub();
                    xamlType = type_IList;


                    break;
            }
            return xamlType;
        }


        private System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> OtherProviders
        {
            get
            {
                if (_otherProviders is null)
                {
                    var xmlpList = new System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider>();
                    var inter = new global::Microsoft.UI.Xaml.XamlTypeInfo.XamlControlsXamlMetaDataProvider();
                    xmlpList.Add(inter);
                    _otherProviders = xmlpList;
                }
                return _otherProviders;
            }
        }

        private global::Microsoft.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForName(string typeName)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType itemIndirectSource = null;
            global::Microsoft.UI.Xaml.Markup.IXamlType result = null;
            foreach (global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider xmp in OtherProviders)
            {
                itemIndirectSource = xmp.GetXamlType(typeName);
                if (itemIndirectSource != null)
                {
                    if (itemIndirectSource.IsConstructible)
                    {
                        return itemIndirectSource;
                    }
                    result = itemIndirectSource;
                }
            }
            return result;
        }

        private global::Microsoft.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForType(Type type)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType itemIndirectSource = null;
            global::Microsoft.UI.Xaml.Markup.IXamlType result = null;
            foreach ( Microsoft.UI.Xaml.Markup.IXamlMetadataProvider xmp in OtherProviders)
            {
                itemIndirectSource = xmp.GetXamlType(type);
                if (itemIndirectSource != null)
                {
                    if (itemIndirectSource.IsConstructible)
                    {
                        return itemIndirectSource;
                    }
                    result = itemIndirectSource;
                }
            }
            return result;
        }
        
        //
        // Property Getters
        //
        object get_0_XamlControlsResources_UseCompactResources(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.XamlControlsResources)instance;
            return that.UseCompactResources;
        }
        object get_1_Color_A(object instance)
        {
            var that = (global::Windows.UI.Color)instance;
            return that.A;
        }
        object get_2_Color_R(object instance)
        {
            var that = (global::Windows.UI.Color)instance;
            return that.R;
        }
        object get_3_Color_G(object instance)
        {
            var that = (global::Windows.UI.Color)instance;
            return that.G;
        }
        object get_4_Color_B(object instance)
        {
            var that = (global::Windows.UI.Color)instance;
            return that.B;
        }
        object get_5_InfoBar_Content(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            return that.Content;
        }
        object get_6_InfoBar_IsOpen(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            return that.IsOpen;
        }
        object get_7_InfoBar_IsClosable(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            return that.IsClosable;
        }
        object get_8_InfoBar_Severity(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            return that.Severity;
        }
        object get_9_InfoBar_ActionButton(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            return that.ActionButton;
        }
        object get_10_InfoBar_CloseButtonCommand(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            return that.CloseButtonCommand;
        }
        object get_11_InfoBar_CloseButtonCommandParameter(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            return that.CloseButtonCommandParameter;
        }
        object get_12_InfoBar_CloseButtonStyle(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            return that.CloseButtonStyle;
        }
        object get_13_InfoBar_ContentTemplate(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            return that.ContentTemplate;
        }
        object get_14_InfoBar_IconSource(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            return that.IconSource;
        }
        object get_15_InfoBar_IsIconVisible(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            return that.IsIconVisible;
        }
        object get_16_InfoBar_Message(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            return that.Message;
        }
        object get_17_InfoBar_TemplateSettings(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            return that.TemplateSettings;
        }
        object get_18_InfoBar_Title(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            return that.Title;
        }
        object get_19_MetricTraceChart_Values(object instance)
        {
            var that = (global::BradaVel.App.Controls.MetricTraceChart)instance;
            return that.Values;
        }
        object get_20_MetricTraceChart_ColorKey(object instance)
        {
            var that = (global::BradaVel.App.Controls.MetricTraceChart)instance;
            return that.ColorKey;
        }
        object get_21_RideTraceChart_Samples(object instance)
        {
            var that = (global::BradaVel.App.Controls.RideTraceChart)instance;
            return that.Samples;
        }
        object get_22_RideTraceChart_FtpWatts(object instance)
        {
            var that = (global::BradaVel.App.Controls.RideTraceChart)instance;
            return that.FtpWatts;
        }
        object get_23_RouteSketchChart_Coordinates(object instance)
        {
            var that = (global::BradaVel.App.Controls.RouteSketchChart)instance;
            return that.Coordinates;
        }
        object get_24_WorkoutProfileChart_Workout(object instance)
        {
            var that = (global::BradaVel.App.Controls.WorkoutProfileChart)instance;
            return that.Workout;
        }
        object get_25_WorkoutProfileChart_CompletedFraction(object instance)
        {
            var that = (global::BradaVel.App.Controls.WorkoutProfileChart)instance;
            return that.CompletedFraction;
        }
        object get_26_CourseProfileChart_Preview(object instance)
        {
            var that = (global::BradaVel.App.Controls.CourseProfileChart)instance;
            return that.Preview;
        }
        object get_27_CourseProfileChart_CompletedFraction(object instance)
        {
            var that = (global::BradaVel.App.Controls.CourseProfileChart)instance;
            return that.CompletedFraction;
        }
        object get_28_NumberBox_Header(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.Header;
        }
        object get_29_NumberBox_Minimum(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.Minimum;
        }
        object get_30_NumberBox_Maximum(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.Maximum;
        }
        object get_31_NumberBox_SpinButtonPlacementMode(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.SpinButtonPlacementMode;
        }
        object get_32_NumberBox_AcceptsExpression(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.AcceptsExpression;
        }
        object get_33_NumberBox_Description(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.Description;
        }
        object get_34_NumberBox_HeaderTemplate(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.HeaderTemplate;
        }
        object get_35_NumberBox_IsWrapEnabled(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.IsWrapEnabled;
        }
        object get_36_NumberBox_LargeChange(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.LargeChange;
        }
        object get_37_NumberBox_NumberFormatter(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.NumberFormatter;
        }
        object get_38_NumberBox_PlaceholderText(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.PlaceholderText;
        }
        object get_39_NumberBox_PreventKeyboardDisplayOnProgrammaticFocus(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.PreventKeyboardDisplayOnProgrammaticFocus;
        }
        object get_40_NumberBox_SelectionFlyout(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.SelectionFlyout;
        }
        object get_41_NumberBox_SelectionHighlightColor(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.SelectionHighlightColor;
        }
        object get_42_NumberBox_SmallChange(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.SmallChange;
        }
        object get_43_NumberBox_Text(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.Text;
        }
        object get_44_NumberBox_TextReadingOrder(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.TextReadingOrder;
        }
        object get_45_NumberBox_ValidationMode(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.ValidationMode;
        }
        object get_46_NumberBox_Value(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.Value;
        }
        object get_47_WeekBarsChart_Days(object instance)
        {
            var that = (global::BradaVel.App.Controls.WeekBarsChart)instance;
            return that.Days;
        }
        object get_48_FormOutlookChart_Points(object instance)
        {
            var that = (global::BradaVel.App.Controls.FormOutlookChart)instance;
            return that.Points;
        }
        object get_49_ProgressRing_IsActive(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.ProgressRing)instance;
            return that.IsActive;
        }
        object get_50_ProgressRing_IsIndeterminate(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.ProgressRing)instance;
            return that.IsIndeterminate;
        }
        object get_51_ProgressRing_Maximum(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.ProgressRing)instance;
            return that.Maximum;
        }
        object get_52_ProgressRing_Minimum(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.ProgressRing)instance;
            return that.Minimum;
        }
        object get_53_ProgressRing_TemplateSettings(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.ProgressRing)instance;
            return that.TemplateSettings;
        }
        object get_54_ProgressRing_Value(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.ProgressRing)instance;
            return that.Value;
        }
        object get_55_TreeViewNode_Children(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance;
            return that.Children;
        }
        object get_56_TreeViewNode_Content(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance;
            return that.Content;
        }
        object get_57_TreeViewNode_Depth(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance;
            return that.Depth;
        }
        object get_58_TreeViewNode_HasChildren(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance;
            return that.HasChildren;
        }
        object get_59_TreeViewNode_HasUnrealizedChildren(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance;
            return that.HasUnrealizedChildren;
        }
        object get_60_TreeViewNode_IsExpanded(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance;
            return that.IsExpanded;
        }
        object get_61_TreeViewNode_Parent(object instance)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance;
            return that.Parent;
        }
        //
        // Property Setters
        //
        void set_0_XamlControlsResources_UseCompactResources(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.XamlControlsResources)instance;
            that.UseCompactResources = (global::System.Boolean)(Value);
        }
        void set_1_Color_A(object instance, object Value)
        {
            var that = (global::Windows.UI.Color)instance;
            that.A = (global::System.Byte)(Value);
        }
        void set_2_Color_R(object instance, object Value)
        {
            var that = (global::Windows.UI.Color)instance;
            that.R = (global::System.Byte)(Value);
        }
        void set_3_Color_G(object instance, object Value)
        {
            var that = (global::Windows.UI.Color)instance;
            that.G = (global::System.Byte)(Value);
        }
        void set_4_Color_B(object instance, object Value)
        {
            var that = (global::Windows.UI.Color)instance;
            that.B = (global::System.Byte)(Value);
        }
        void set_5_InfoBar_Content(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            that.Content = (global::System.Object)(Value);
        }
        void set_6_InfoBar_IsOpen(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            that.IsOpen = (global::System.Boolean)(Value);
        }
        void set_7_InfoBar_IsClosable(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            that.IsClosable = (global::System.Boolean)(Value);
        }
        void set_8_InfoBar_Severity(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            that.Severity = (global::Microsoft.UI.Xaml.Controls.InfoBarSeverity)(Value);
        }
        void set_9_InfoBar_ActionButton(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            that.ActionButton = (global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)(Value);
        }
        void set_10_InfoBar_CloseButtonCommand(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            that.CloseButtonCommand = (global::System.Windows.Input.ICommand)(Value);
        }
        void set_11_InfoBar_CloseButtonCommandParameter(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            that.CloseButtonCommandParameter = (global::System.Object)(Value);
        }
        void set_12_InfoBar_CloseButtonStyle(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            that.CloseButtonStyle = (global::Microsoft.UI.Xaml.Style)(Value);
        }
        void set_13_InfoBar_ContentTemplate(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            that.ContentTemplate = (global::Microsoft.UI.Xaml.DataTemplate)(Value);
        }
        void set_14_InfoBar_IconSource(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            that.IconSource = (global::Microsoft.UI.Xaml.Controls.IconSource)(Value);
        }
        void set_15_InfoBar_IsIconVisible(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            that.IsIconVisible = (global::System.Boolean)(Value);
        }
        void set_16_InfoBar_Message(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            that.Message = (global::System.String)(Value);
        }
        void set_18_InfoBar_Title(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.InfoBar)instance;
            that.Title = (global::System.String)(Value);
        }
        void set_19_MetricTraceChart_Values(object instance, object Value)
        {
            var that = (global::BradaVel.App.Controls.MetricTraceChart)instance;
            that.Values = (global::System.Object)(Value);
        }
        void set_20_MetricTraceChart_ColorKey(object instance, object Value)
        {
            var that = (global::BradaVel.App.Controls.MetricTraceChart)instance;
            that.ColorKey = (global::System.String)(Value);
        }
        void set_21_RideTraceChart_Samples(object instance, object Value)
        {
            var that = (global::BradaVel.App.Controls.RideTraceChart)instance;
            that.Samples = (global::System.Object)(Value);
        }
        void set_22_RideTraceChart_FtpWatts(object instance, object Value)
        {
            var that = (global::BradaVel.App.Controls.RideTraceChart)instance;
            that.FtpWatts = (global::System.Int32)(Value);
        }
        void set_23_RouteSketchChart_Coordinates(object instance, object Value)
        {
            var that = (global::BradaVel.App.Controls.RouteSketchChart)instance;
            that.Coordinates = (global::System.Object)(Value);
        }
        void set_24_WorkoutProfileChart_Workout(object instance, object Value)
        {
            var that = (global::BradaVel.App.Controls.WorkoutProfileChart)instance;
            that.Workout = (global::System.Object)(Value);
        }
        void set_25_WorkoutProfileChart_CompletedFraction(object instance, object Value)
        {
            var that = (global::BradaVel.App.Controls.WorkoutProfileChart)instance;
            that.CompletedFraction = (global::System.Double)(Value);
        }
        void set_26_CourseProfileChart_Preview(object instance, object Value)
        {
            var that = (global::BradaVel.App.Controls.CourseProfileChart)instance;
            that.Preview = (global::System.Object)(Value);
        }
        void set_27_CourseProfileChart_CompletedFraction(object instance, object Value)
        {
            var that = (global::BradaVel.App.Controls.CourseProfileChart)instance;
            that.CompletedFraction = (global::System.Double)(Value);
        }
        void set_28_NumberBox_Header(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.Header = (global::System.Object)(Value);
        }
        void set_29_NumberBox_Minimum(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.Minimum = (global::System.Double)(Value);
        }
        void set_30_NumberBox_Maximum(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.Maximum = (global::System.Double)(Value);
        }
        void set_31_NumberBox_SpinButtonPlacementMode(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.SpinButtonPlacementMode = (global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode)(Value);
        }
        void set_32_NumberBox_AcceptsExpression(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.AcceptsExpression = (global::System.Boolean)(Value);
        }
        void set_33_NumberBox_Description(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.Description = (global::System.Object)(Value);
        }
        void set_34_NumberBox_HeaderTemplate(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.HeaderTemplate = (global::Microsoft.UI.Xaml.DataTemplate)(Value);
        }
        void set_35_NumberBox_IsWrapEnabled(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.IsWrapEnabled = (global::System.Boolean)(Value);
        }
        void set_36_NumberBox_LargeChange(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.LargeChange = (global::System.Double)(Value);
        }
        void set_37_NumberBox_NumberFormatter(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.NumberFormatter = (global::Windows.Globalization.NumberFormatting.INumberFormatter2)(Value);
        }
        void set_38_NumberBox_PlaceholderText(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.PlaceholderText = (global::System.String)(Value);
        }
        void set_39_NumberBox_PreventKeyboardDisplayOnProgrammaticFocus(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.PreventKeyboardDisplayOnProgrammaticFocus = (global::System.Boolean)(Value);
        }
        void set_40_NumberBox_SelectionFlyout(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.SelectionFlyout = (global::Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase)(Value);
        }
        void set_41_NumberBox_SelectionHighlightColor(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.SelectionHighlightColor = (global::Microsoft.UI.Xaml.Media.SolidColorBrush)(Value);
        }
        void set_42_NumberBox_SmallChange(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.SmallChange = (global::System.Double)(Value);
        }
        void set_43_NumberBox_Text(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.Text = (global::System.String)(Value);
        }
        void set_44_NumberBox_TextReadingOrder(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.TextReadingOrder = (global::Microsoft.UI.Xaml.TextReadingOrder)(Value);
        }
        void set_45_NumberBox_ValidationMode(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.ValidationMode = (global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode)(Value);
        }
        void set_46_NumberBox_Value(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.Value = (global::System.Double)(Value);
        }
        void set_47_WeekBarsChart_Days(object instance, object Value)
        {
            var that = (global::BradaVel.App.Controls.WeekBarsChart)instance;
            that.Days = (global::System.Object)(Value);
        }
        void set_48_FormOutlookChart_Points(object instance, object Value)
        {
            var that = (global::BradaVel.App.Controls.FormOutlookChart)instance;
            that.Points = (global::System.Object)(Value);
        }
        void set_49_ProgressRing_IsActive(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.ProgressRing)instance;
            that.IsActive = (global::System.Boolean)(Value);
        }
        void set_50_ProgressRing_IsIndeterminate(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.ProgressRing)instance;
            that.IsIndeterminate = (global::System.Boolean)(Value);
        }
        void set_51_ProgressRing_Maximum(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.ProgressRing)instance;
            that.Maximum = (global::System.Double)(Value);
        }
        void set_52_ProgressRing_Minimum(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.ProgressRing)instance;
            that.Minimum = (global::System.Double)(Value);
        }
        void set_54_ProgressRing_Value(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.ProgressRing)instance;
            that.Value = (global::System.Double)(Value);
        }
        void set_56_TreeViewNode_Content(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance;
            that.Content = (global::System.Object)(Value);
        }
        void set_59_TreeViewNode_HasUnrealizedChildren(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance;
            that.HasUnrealizedChildren = (global::System.Boolean)(Value);
        }
        void set_60_TreeViewNode_IsExpanded(object instance, object Value)
        {
            var that = (global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance;
            that.IsExpanded = (global::System.Boolean)(Value);
        }
        
        //
        // Create XamlMember
        //
        global::Microsoft.UI.Xaml.Markup.IXamlMember CreateXamlMember(string longMemberName)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlMember xamlMember = null;
            switch (longMemberName)
            {
            case "Microsoft.UI.Xaml.Controls.XamlControlsResources.UseCompactResources":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.XamlControlsResources");
                    var member_UseCompactResources = new XamlMember(this, "UseCompactResources", "Boolean");
                    member_UseCompactResources.SetIsDependencyProperty();
                    member_UseCompactResources.Getter = get_0_XamlControlsResources_UseCompactResources;
                    member_UseCompactResources.Setter = set_0_XamlControlsResources_UseCompactResources;
                    xamlMember = member_UseCompactResources;
                }
                break;

            case "Windows.UI.Color.A":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Windows.UI.Color");
                    var member_Color_A = new XamlMember(this, "A", "Byte");
                    member_Color_A.Getter = get_1_Color_A;
                    member_Color_A.Setter = set_1_Color_A;
                    xamlMember = member_Color_A;
                }
                break;

            case "Windows.UI.Color.R":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Windows.UI.Color");
                    var member_Color_R = new XamlMember(this, "R", "Byte");
                    member_Color_R.Getter = get_2_Color_R;
                    member_Color_R.Setter = set_2_Color_R;
                    xamlMember = member_Color_R;
                }
                break;

            case "Windows.UI.Color.G":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Windows.UI.Color");
                    var member_Color_G = new XamlMember(this, "G", "Byte");
                    member_Color_G.Getter = get_3_Color_G;
                    member_Color_G.Setter = set_3_Color_G;
                    xamlMember = member_Color_G;
                }
                break;

            case "Windows.UI.Color.B":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Windows.UI.Color");
                    var member_Color_B = new XamlMember(this, "B", "Byte");
                    member_Color_B.Getter = get_4_Color_B;
                    member_Color_B.Setter = set_4_Color_B;
                    xamlMember = member_Color_B;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.InfoBar.Content":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.InfoBar");
                    var member_InfoBar_Content = new XamlMember(this, "Content", "Object");
                    member_InfoBar_Content.SetIsDependencyProperty();
                    member_InfoBar_Content.Getter = get_5_InfoBar_Content;
                    member_InfoBar_Content.Setter = set_5_InfoBar_Content;
                    xamlMember = member_InfoBar_Content;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.InfoBar.IsOpen":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.InfoBar");
                    var member_InfoBar_IsOpen = new XamlMember(this, "IsOpen", "Boolean");
                    member_InfoBar_IsOpen.SetIsDependencyProperty();
                    member_InfoBar_IsOpen.Getter = get_6_InfoBar_IsOpen;
                    member_InfoBar_IsOpen.Setter = set_6_InfoBar_IsOpen;
                    xamlMember = member_InfoBar_IsOpen;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.InfoBar.IsClosable":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.InfoBar");
                    var member_InfoBar_IsClosable = new XamlMember(this, "IsClosable", "Boolean");
                    member_InfoBar_IsClosable.SetIsDependencyProperty();
                    member_InfoBar_IsClosable.Getter = get_7_InfoBar_IsClosable;
                    member_InfoBar_IsClosable.Setter = set_7_InfoBar_IsClosable;
                    xamlMember = member_InfoBar_IsClosable;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.InfoBar.Severity":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.InfoBar");
                    var member_InfoBar_Severity = new XamlMember(this, "Severity", "Microsoft.UI.Xaml.Controls.InfoBarSeverity");
                    member_InfoBar_Severity.SetIsDependencyProperty();
                    member_InfoBar_Severity.Getter = get_8_InfoBar_Severity;
                    member_InfoBar_Severity.Setter = set_8_InfoBar_Severity;
                    xamlMember = member_InfoBar_Severity;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.InfoBar.ActionButton":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.InfoBar");
                    var member_InfoBar_ActionButton = new XamlMember(this, "ActionButton", "Microsoft.UI.Xaml.Controls.Primitives.ButtonBase");
                    member_InfoBar_ActionButton.SetIsDependencyProperty();
                    member_InfoBar_ActionButton.Getter = get_9_InfoBar_ActionButton;
                    member_InfoBar_ActionButton.Setter = set_9_InfoBar_ActionButton;
                    xamlMember = member_InfoBar_ActionButton;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.InfoBar.CloseButtonCommand":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.InfoBar");
                    var member_InfoBar_CloseButtonCommand = new XamlMember(this, "CloseButtonCommand", "System.Windows.Input.ICommand");
                    member_InfoBar_CloseButtonCommand.SetIsDependencyProperty();
                    member_InfoBar_CloseButtonCommand.Getter = get_10_InfoBar_CloseButtonCommand;
                    member_InfoBar_CloseButtonCommand.Setter = set_10_InfoBar_CloseButtonCommand;
                    xamlMember = member_InfoBar_CloseButtonCommand;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.InfoBar.CloseButtonCommandParameter":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.InfoBar");
                    var member_InfoBar_CloseButtonCommandParameter = new XamlMember(this, "CloseButtonCommandParameter", "Object");
                    member_InfoBar_CloseButtonCommandParameter.SetIsDependencyProperty();
                    member_InfoBar_CloseButtonCommandParameter.Getter = get_11_InfoBar_CloseButtonCommandParameter;
                    member_InfoBar_CloseButtonCommandParameter.Setter = set_11_InfoBar_CloseButtonCommandParameter;
                    xamlMember = member_InfoBar_CloseButtonCommandParameter;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.InfoBar.CloseButtonStyle":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.InfoBar");
                    var member_InfoBar_CloseButtonStyle = new XamlMember(this, "CloseButtonStyle", "Microsoft.UI.Xaml.Style");
                    member_InfoBar_CloseButtonStyle.SetIsDependencyProperty();
                    member_InfoBar_CloseButtonStyle.Getter = get_12_InfoBar_CloseButtonStyle;
                    member_InfoBar_CloseButtonStyle.Setter = set_12_InfoBar_CloseButtonStyle;
                    xamlMember = member_InfoBar_CloseButtonStyle;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.InfoBar.ContentTemplate":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.InfoBar");
                    var member_InfoBar_ContentTemplate = new XamlMember(this, "ContentTemplate", "Microsoft.UI.Xaml.DataTemplate");
                    member_InfoBar_ContentTemplate.SetIsDependencyProperty();
                    member_InfoBar_ContentTemplate.Getter = get_13_InfoBar_ContentTemplate;
                    member_InfoBar_ContentTemplate.Setter = set_13_InfoBar_ContentTemplate;
                    xamlMember = member_InfoBar_ContentTemplate;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.InfoBar.IconSource":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.InfoBar");
                    var member_InfoBar_IconSource = new XamlMember(this, "IconSource", "Microsoft.UI.Xaml.Controls.IconSource");
                    member_InfoBar_IconSource.SetIsDependencyProperty();
                    member_InfoBar_IconSource.Getter = get_14_InfoBar_IconSource;
                    member_InfoBar_IconSource.Setter = set_14_InfoBar_IconSource;
                    xamlMember = member_InfoBar_IconSource;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.InfoBar.IsIconVisible":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.InfoBar");
                    var member_InfoBar_IsIconVisible = new XamlMember(this, "IsIconVisible", "Boolean");
                    member_InfoBar_IsIconVisible.SetIsDependencyProperty();
                    member_InfoBar_IsIconVisible.Getter = get_15_InfoBar_IsIconVisible;
                    member_InfoBar_IsIconVisible.Setter = set_15_InfoBar_IsIconVisible;
                    xamlMember = member_InfoBar_IsIconVisible;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.InfoBar.Message":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.InfoBar");
                    var member_InfoBar_Message = new XamlMember(this, "Message", "String");
                    member_InfoBar_Message.SetIsDependencyProperty();
                    member_InfoBar_Message.Getter = get_16_InfoBar_Message;
                    member_InfoBar_Message.Setter = set_16_InfoBar_Message;
                    xamlMember = member_InfoBar_Message;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.InfoBar.TemplateSettings":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.InfoBar");
                    var member_InfoBar_TemplateSettings = new XamlMember(this, "TemplateSettings", "Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings");
                    member_InfoBar_TemplateSettings.SetIsDependencyProperty();
                    member_InfoBar_TemplateSettings.Getter = get_17_InfoBar_TemplateSettings;
                    member_InfoBar_TemplateSettings.SetIsReadOnly();
                    xamlMember = member_InfoBar_TemplateSettings;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.InfoBar.Title":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.InfoBar");
                    var member_InfoBar_Title = new XamlMember(this, "Title", "String");
                    member_InfoBar_Title.SetIsDependencyProperty();
                    member_InfoBar_Title.Getter = get_18_InfoBar_Title;
                    member_InfoBar_Title.Setter = set_18_InfoBar_Title;
                    xamlMember = member_InfoBar_Title;
                }
                break;

            case "BradaVel.App.Controls.MetricTraceChart.Values":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("BradaVel.App.Controls.MetricTraceChart");
                    var member_MetricTraceChart_Values = new XamlMember(this, "Values", "Object");
                    member_MetricTraceChart_Values.SetIsDependencyProperty();
                    member_MetricTraceChart_Values.Getter = get_19_MetricTraceChart_Values;
                    member_MetricTraceChart_Values.Setter = set_19_MetricTraceChart_Values;
                    xamlMember = member_MetricTraceChart_Values;
                }
                break;

            case "BradaVel.App.Controls.MetricTraceChart.ColorKey":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("BradaVel.App.Controls.MetricTraceChart");
                    var member_MetricTraceChart_ColorKey = new XamlMember(this, "ColorKey", "String");
                    member_MetricTraceChart_ColorKey.SetIsDependencyProperty();
                    member_MetricTraceChart_ColorKey.Getter = get_20_MetricTraceChart_ColorKey;
                    member_MetricTraceChart_ColorKey.Setter = set_20_MetricTraceChart_ColorKey;
                    xamlMember = member_MetricTraceChart_ColorKey;
                }
                break;

            case "BradaVel.App.Controls.RideTraceChart.Samples":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("BradaVel.App.Controls.RideTraceChart");
                    var member_RideTraceChart_Samples = new XamlMember(this, "Samples", "Object");
                    member_RideTraceChart_Samples.SetIsDependencyProperty();
                    member_RideTraceChart_Samples.Getter = get_21_RideTraceChart_Samples;
                    member_RideTraceChart_Samples.Setter = set_21_RideTraceChart_Samples;
                    xamlMember = member_RideTraceChart_Samples;
                }
                break;

            case "BradaVel.App.Controls.RideTraceChart.FtpWatts":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("BradaVel.App.Controls.RideTraceChart");
                    var member_RideTraceChart_FtpWatts = new XamlMember(this, "FtpWatts", "Int32");
                    member_RideTraceChart_FtpWatts.SetIsDependencyProperty();
                    member_RideTraceChart_FtpWatts.Getter = get_22_RideTraceChart_FtpWatts;
                    member_RideTraceChart_FtpWatts.Setter = set_22_RideTraceChart_FtpWatts;
                    xamlMember = member_RideTraceChart_FtpWatts;
                }
                break;

            case "BradaVel.App.Controls.RouteSketchChart.Coordinates":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("BradaVel.App.Controls.RouteSketchChart");
                    var member_RouteSketchChart_Coordinates = new XamlMember(this, "Coordinates", "Object");
                    member_RouteSketchChart_Coordinates.SetIsDependencyProperty();
                    member_RouteSketchChart_Coordinates.Getter = get_23_RouteSketchChart_Coordinates;
                    member_RouteSketchChart_Coordinates.Setter = set_23_RouteSketchChart_Coordinates;
                    xamlMember = member_RouteSketchChart_Coordinates;
                }
                break;

            case "BradaVel.App.Controls.WorkoutProfileChart.Workout":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("BradaVel.App.Controls.WorkoutProfileChart");
                    var member_WorkoutProfileChart_Workout = new XamlMember(this, "Workout", "Object");
                    member_WorkoutProfileChart_Workout.SetIsDependencyProperty();
                    member_WorkoutProfileChart_Workout.Getter = get_24_WorkoutProfileChart_Workout;
                    member_WorkoutProfileChart_Workout.Setter = set_24_WorkoutProfileChart_Workout;
                    xamlMember = member_WorkoutProfileChart_Workout;
                }
                break;

            case "BradaVel.App.Controls.WorkoutProfileChart.CompletedFraction":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("BradaVel.App.Controls.WorkoutProfileChart");
                    var member_WorkoutProfileChart_CompletedFraction = new XamlMember(this, "CompletedFraction", "Double");
                    member_WorkoutProfileChart_CompletedFraction.SetIsDependencyProperty();
                    member_WorkoutProfileChart_CompletedFraction.Getter = get_25_WorkoutProfileChart_CompletedFraction;
                    member_WorkoutProfileChart_CompletedFraction.Setter = set_25_WorkoutProfileChart_CompletedFraction;
                    xamlMember = member_WorkoutProfileChart_CompletedFraction;
                }
                break;

            case "BradaVel.App.Controls.CourseProfileChart.Preview":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("BradaVel.App.Controls.CourseProfileChart");
                    var member_CourseProfileChart_Preview = new XamlMember(this, "Preview", "Object");
                    member_CourseProfileChart_Preview.SetIsDependencyProperty();
                    member_CourseProfileChart_Preview.Getter = get_26_CourseProfileChart_Preview;
                    member_CourseProfileChart_Preview.Setter = set_26_CourseProfileChart_Preview;
                    xamlMember = member_CourseProfileChart_Preview;
                }
                break;

            case "BradaVel.App.Controls.CourseProfileChart.CompletedFraction":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("BradaVel.App.Controls.CourseProfileChart");
                    var member_CourseProfileChart_CompletedFraction = new XamlMember(this, "CompletedFraction", "Double");
                    member_CourseProfileChart_CompletedFraction.SetIsDependencyProperty();
                    member_CourseProfileChart_CompletedFraction.Getter = get_27_CourseProfileChart_CompletedFraction;
                    member_CourseProfileChart_CompletedFraction.Setter = set_27_CourseProfileChart_CompletedFraction;
                    xamlMember = member_CourseProfileChart_CompletedFraction;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.Header":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                    var member_NumberBox_Header = new XamlMember(this, "Header", "Object");
                    member_NumberBox_Header.SetIsDependencyProperty();
                    member_NumberBox_Header.Getter = get_28_NumberBox_Header;
                    member_NumberBox_Header.Setter = set_28_NumberBox_Header;
                    xamlMember = member_NumberBox_Header;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.Minimum":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                    var member_NumberBox_Minimum = new XamlMember(this, "Minimum", "Double");
                    member_NumberBox_Minimum.SetIsDependencyProperty();
                    member_NumberBox_Minimum.Getter = get_29_NumberBox_Minimum;
                    member_NumberBox_Minimum.Setter = set_29_NumberBox_Minimum;
                    xamlMember = member_NumberBox_Minimum;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.Maximum":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                    var member_NumberBox_Maximum = new XamlMember(this, "Maximum", "Double");
                    member_NumberBox_Maximum.SetIsDependencyProperty();
                    member_NumberBox_Maximum.Getter = get_30_NumberBox_Maximum;
                    member_NumberBox_Maximum.Setter = set_30_NumberBox_Maximum;
                    xamlMember = member_NumberBox_Maximum;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.SpinButtonPlacementMode":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                    var member_NumberBox_SpinButtonPlacementMode = new XamlMember(this, "SpinButtonPlacementMode", "Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode");
                    member_NumberBox_SpinButtonPlacementMode.SetIsDependencyProperty();
                    member_NumberBox_SpinButtonPlacementMode.Getter = get_31_NumberBox_SpinButtonPlacementMode;
                    member_NumberBox_SpinButtonPlacementMode.Setter = set_31_NumberBox_SpinButtonPlacementMode;
                    xamlMember = member_NumberBox_SpinButtonPlacementMode;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.AcceptsExpression":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                    var member_NumberBox_AcceptsExpression = new XamlMember(this, "AcceptsExpression", "Boolean");
                    member_NumberBox_AcceptsExpression.SetIsDependencyProperty();
                    member_NumberBox_AcceptsExpression.Getter = get_32_NumberBox_AcceptsExpression;
                    member_NumberBox_AcceptsExpression.Setter = set_32_NumberBox_AcceptsExpression;
                    xamlMember = member_NumberBox_AcceptsExpression;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.Description":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                    var member_NumberBox_Description = new XamlMember(this, "Description", "Object");
                    member_NumberBox_Description.SetIsDependencyProperty();
                    member_NumberBox_Description.Getter = get_33_NumberBox_Description;
                    member_NumberBox_Description.Setter = set_33_NumberBox_Description;
                    xamlMember = member_NumberBox_Description;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.HeaderTemplate":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                    var member_NumberBox_HeaderTemplate = new XamlMember(this, "HeaderTemplate", "Microsoft.UI.Xaml.DataTemplate");
                    member_NumberBox_HeaderTemplate.SetIsDependencyProperty();
                    member_NumberBox_HeaderTemplate.Getter = get_34_NumberBox_HeaderTemplate;
                    member_NumberBox_HeaderTemplate.Setter = set_34_NumberBox_HeaderTemplate;
                    xamlMember = member_NumberBox_HeaderTemplate;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.IsWrapEnabled":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                    var member_NumberBox_IsWrapEnabled = new XamlMember(this, "IsWrapEnabled", "Boolean");
                    member_NumberBox_IsWrapEnabled.SetIsDependencyProperty();
                    member_NumberBox_IsWrapEnabled.Getter = get_35_NumberBox_IsWrapEnabled;
                    member_NumberBox_IsWrapEnabled.Setter = set_35_NumberBox_IsWrapEnabled;
                    xamlMember = member_NumberBox_IsWrapEnabled;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.LargeChange":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                    var member_NumberBox_LargeChange = new XamlMember(this, "LargeChange", "Double");
                    member_NumberBox_LargeChange.SetIsDependencyProperty();
                    member_NumberBox_LargeChange.Getter = get_36_NumberBox_LargeChange;
                    member_NumberBox_LargeChange.Setter = set_36_NumberBox_LargeChange;
                    xamlMember = member_NumberBox_LargeChange;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.NumberFormatter":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                    var member_NumberBox_NumberFormatter = new XamlMember(this, "NumberFormatter", "Windows.Globalization.NumberFormatting.INumberFormatter2");
                    member_NumberBox_NumberFormatter.SetIsDependencyProperty();
                    member_NumberBox_NumberFormatter.Getter = get_37_NumberBox_NumberFormatter;
                    member_NumberBox_NumberFormatter.Setter = set_37_NumberBox_NumberFormatter;
                    xamlMember = member_NumberBox_NumberFormatter;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.PlaceholderText":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                    var member_NumberBox_PlaceholderText = new XamlMember(this, "PlaceholderText", "String");
                    member_NumberBox_PlaceholderText.SetIsDependencyProperty();
                    member_NumberBox_PlaceholderText.Getter = get_38_NumberBox_PlaceholderText;
                    member_NumberBox_PlaceholderText.Setter = set_38_NumberBox_PlaceholderText;
                    xamlMember = member_NumberBox_PlaceholderText;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.PreventKeyboardDisplayOnProgrammaticFocus":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                    var member_NumberBox_PreventKeyboardDisplayOnProgrammaticFocus = new XamlMember(this, "PreventKeyboardDisplayOnProgrammaticFocus", "Boolean");
                    member_NumberBox_PreventKeyboardDisplayOnProgrammaticFocus.SetIsDependencyProperty();
                    member_NumberBox_PreventKeyboardDisplayOnProgrammaticFocus.Getter = get_39_NumberBox_PreventKeyboardDisplayOnProgrammaticFocus;
                    member_NumberBox_PreventKeyboardDisplayOnProgrammaticFocus.Setter = set_39_NumberBox_PreventKeyboardDisplayOnProgrammaticFocus;
                    xamlMember = member_NumberBox_PreventKeyboardDisplayOnProgrammaticFocus;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.SelectionFlyout":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                    var member_NumberBox_SelectionFlyout = new XamlMember(this, "SelectionFlyout", "Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase");
                    member_NumberBox_SelectionFlyout.SetIsDependencyProperty();
                    member_NumberBox_SelectionFlyout.Getter = get_40_NumberBox_SelectionFlyout;
                    member_NumberBox_SelectionFlyout.Setter = set_40_NumberBox_SelectionFlyout;
                    xamlMember = member_NumberBox_SelectionFlyout;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.SelectionHighlightColor":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                    var member_NumberBox_SelectionHighlightColor = new XamlMember(this, "SelectionHighlightColor", "Microsoft.UI.Xaml.Media.SolidColorBrush");
                    member_NumberBox_SelectionHighlightColor.SetIsDependencyProperty();
                    member_NumberBox_SelectionHighlightColor.Getter = get_41_NumberBox_SelectionHighlightColor;
                    member_NumberBox_SelectionHighlightColor.Setter = set_41_NumberBox_SelectionHighlightColor;
                    xamlMember = member_NumberBox_SelectionHighlightColor;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.SmallChange":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                    var member_NumberBox_SmallChange = new XamlMember(this, "SmallChange", "Double");
                    member_NumberBox_SmallChange.SetIsDependencyProperty();
                    member_NumberBox_SmallChange.Getter = get_42_NumberBox_SmallChange;
                    member_NumberBox_SmallChange.Setter = set_42_NumberBox_SmallChange;
                    xamlMember = member_NumberBox_SmallChange;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.Text":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                    var member_NumberBox_Text = new XamlMember(this, "Text", "String");
                    member_NumberBox_Text.SetIsDependencyProperty();
                    member_NumberBox_Text.Getter = get_43_NumberBox_Text;
                    member_NumberBox_Text.Setter = set_43_NumberBox_Text;
                    xamlMember = member_NumberBox_Text;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.TextReadingOrder":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                    var member_NumberBox_TextReadingOrder = new XamlMember(this, "TextReadingOrder", "Microsoft.UI.Xaml.TextReadingOrder");
                    member_NumberBox_TextReadingOrder.SetIsDependencyProperty();
                    member_NumberBox_TextReadingOrder.Getter = get_44_NumberBox_TextReadingOrder;
                    member_NumberBox_TextReadingOrder.Setter = set_44_NumberBox_TextReadingOrder;
                    xamlMember = member_NumberBox_TextReadingOrder;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.ValidationMode":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                    var member_NumberBox_ValidationMode = new XamlMember(this, "ValidationMode", "Microsoft.UI.Xaml.Controls.NumberBoxValidationMode");
                    member_NumberBox_ValidationMode.SetIsDependencyProperty();
                    member_NumberBox_ValidationMode.Getter = get_45_NumberBox_ValidationMode;
                    member_NumberBox_ValidationMode.Setter = set_45_NumberBox_ValidationMode;
                    xamlMember = member_NumberBox_ValidationMode;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.NumberBox.Value":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NumberBox");
                    var member_NumberBox_Value = new XamlMember(this, "Value", "Double");
                    member_NumberBox_Value.SetIsDependencyProperty();
                    member_NumberBox_Value.Getter = get_46_NumberBox_Value;
                    member_NumberBox_Value.Setter = set_46_NumberBox_Value;
                    xamlMember = member_NumberBox_Value;
                }
                break;

            case "BradaVel.App.Controls.WeekBarsChart.Days":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("BradaVel.App.Controls.WeekBarsChart");
                    var member_WeekBarsChart_Days = new XamlMember(this, "Days", "Object");
                    member_WeekBarsChart_Days.SetIsDependencyProperty();
                    member_WeekBarsChart_Days.Getter = get_47_WeekBarsChart_Days;
                    member_WeekBarsChart_Days.Setter = set_47_WeekBarsChart_Days;
                    xamlMember = member_WeekBarsChart_Days;
                }
                break;

            case "BradaVel.App.Controls.FormOutlookChart.Points":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("BradaVel.App.Controls.FormOutlookChart");
                    var member_FormOutlookChart_Points = new XamlMember(this, "Points", "Object");
                    member_FormOutlookChart_Points.SetIsDependencyProperty();
                    member_FormOutlookChart_Points.Getter = get_48_FormOutlookChart_Points;
                    member_FormOutlookChart_Points.Setter = set_48_FormOutlookChart_Points;
                    xamlMember = member_FormOutlookChart_Points;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.ProgressRing.IsActive":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ProgressRing");
                    var member_ProgressRing_IsActive = new XamlMember(this, "IsActive", "Boolean");
                    member_ProgressRing_IsActive.SetIsDependencyProperty();
                    member_ProgressRing_IsActive.Getter = get_49_ProgressRing_IsActive;
                    member_ProgressRing_IsActive.Setter = set_49_ProgressRing_IsActive;
                    xamlMember = member_ProgressRing_IsActive;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.ProgressRing.IsIndeterminate":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ProgressRing");
                    var member_ProgressRing_IsIndeterminate = new XamlMember(this, "IsIndeterminate", "Boolean");
                    member_ProgressRing_IsIndeterminate.SetIsDependencyProperty();
                    member_ProgressRing_IsIndeterminate.Getter = get_50_ProgressRing_IsIndeterminate;
                    member_ProgressRing_IsIndeterminate.Setter = set_50_ProgressRing_IsIndeterminate;
                    xamlMember = member_ProgressRing_IsIndeterminate;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.ProgressRing.Maximum":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ProgressRing");
                    var member_ProgressRing_Maximum = new XamlMember(this, "Maximum", "Double");
                    member_ProgressRing_Maximum.SetIsDependencyProperty();
                    member_ProgressRing_Maximum.Getter = get_51_ProgressRing_Maximum;
                    member_ProgressRing_Maximum.Setter = set_51_ProgressRing_Maximum;
                    xamlMember = member_ProgressRing_Maximum;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.ProgressRing.Minimum":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ProgressRing");
                    var member_ProgressRing_Minimum = new XamlMember(this, "Minimum", "Double");
                    member_ProgressRing_Minimum.SetIsDependencyProperty();
                    member_ProgressRing_Minimum.Getter = get_52_ProgressRing_Minimum;
                    member_ProgressRing_Minimum.Setter = set_52_ProgressRing_Minimum;
                    xamlMember = member_ProgressRing_Minimum;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.ProgressRing.TemplateSettings":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ProgressRing");
                    var member_ProgressRing_TemplateSettings = new XamlMember(this, "TemplateSettings", "Microsoft.UI.Xaml.Controls.ProgressRingTemplateSettings");
                    member_ProgressRing_TemplateSettings.Getter = get_53_ProgressRing_TemplateSettings;
                    member_ProgressRing_TemplateSettings.SetIsReadOnly();
                    xamlMember = member_ProgressRing_TemplateSettings;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.ProgressRing.Value":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ProgressRing");
                    var member_ProgressRing_Value = new XamlMember(this, "Value", "Double");
                    member_ProgressRing_Value.SetIsDependencyProperty();
                    member_ProgressRing_Value.Getter = get_54_ProgressRing_Value;
                    member_ProgressRing_Value.Setter = set_54_ProgressRing_Value;
                    xamlMember = member_ProgressRing_Value;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.TreeViewNode.Children":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                    var member_TreeViewNode_Children = new XamlMember(this, "Children", "System.Collections.Generic.IList`1<Microsoft.UI.Xaml.Controls.TreeViewNode>");
                    member_TreeViewNode_Children.Getter = get_55_TreeViewNode_Children;
                    member_TreeViewNode_Children.SetIsReadOnly();
                    xamlMember = member_TreeViewNode_Children;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.TreeViewNode.Content":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                    var member_TreeViewNode_Content = new XamlMember(this, "Content", "Object");
                    member_TreeViewNode_Content.SetIsDependencyProperty();
                    member_TreeViewNode_Content.Getter = get_56_TreeViewNode_Content;
                    member_TreeViewNode_Content.Setter = set_56_TreeViewNode_Content;
                    xamlMember = member_TreeViewNode_Content;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.TreeViewNode.Depth":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                    var member_TreeViewNode_Depth = new XamlMember(this, "Depth", "Int32");
                    member_TreeViewNode_Depth.SetIsDependencyProperty();
                    member_TreeViewNode_Depth.Getter = get_57_TreeViewNode_Depth;
                    member_TreeViewNode_Depth.SetIsReadOnly();
                    xamlMember = member_TreeViewNode_Depth;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.TreeViewNode.HasChildren":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                    var member_TreeViewNode_HasChildren = new XamlMember(this, "HasChildren", "Boolean");
                    member_TreeViewNode_HasChildren.SetIsDependencyProperty();
                    member_TreeViewNode_HasChildren.Getter = get_58_TreeViewNode_HasChildren;
                    member_TreeViewNode_HasChildren.SetIsReadOnly();
                    xamlMember = member_TreeViewNode_HasChildren;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.TreeViewNode.HasUnrealizedChildren":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                    var member_TreeViewNode_HasUnrealizedChildren = new XamlMember(this, "HasUnrealizedChildren", "Boolean");
                    member_TreeViewNode_HasUnrealizedChildren.Getter = get_59_TreeViewNode_HasUnrealizedChildren;
                    member_TreeViewNode_HasUnrealizedChildren.Setter = set_59_TreeViewNode_HasUnrealizedChildren;
                    xamlMember = member_TreeViewNode_HasUnrealizedChildren;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.TreeViewNode.IsExpanded":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                    var member_TreeViewNode_IsExpanded = new XamlMember(this, "IsExpanded", "Boolean");
                    member_TreeViewNode_IsExpanded.SetIsDependencyProperty();
                    member_TreeViewNode_IsExpanded.Getter = get_60_TreeViewNode_IsExpanded;
                    member_TreeViewNode_IsExpanded.Setter = set_60_TreeViewNode_IsExpanded;
                    xamlMember = member_TreeViewNode_IsExpanded;
                }
                break;

            case "Microsoft.UI.Xaml.Controls.TreeViewNode.Parent":
                {
                    var xamlType = (XamlUserType)GetXamlTypeByName("Microsoft.UI.Xaml.Controls.TreeViewNode");
                    var member_TreeViewNode_Parent = new XamlMember(this, "Parent", "Microsoft.UI.Xaml.Controls.TreeViewNode");
                    member_TreeViewNode_Parent.Getter = get_61_TreeViewNode_Parent;
                    member_TreeViewNode_Parent.SetIsReadOnly();
                    xamlMember = member_TreeViewNode_Parent;
                }
                break;

            }
            return xamlMember;
        }
    }
}

namespace BradaVel.App.BradaVel_App_XamlTypeInfo
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal partial class XamlTypeInfoProvider
    {
        private string[] _typeNameTable = null;
        private System.Type[] _typeTable = null;
        private System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> _otherProviders;
        private System.Collections.Generic.Dictionary<string, global::Microsoft.UI.Xaml.Markup.IXamlType> _xamlTypeCacheByName = new System.Collections.Generic.Dictionary<string, global::Microsoft.UI.Xaml.Markup.IXamlType>();
        private System.Collections.Generic.Dictionary<global::System.Type, global::Microsoft.UI.Xaml.Markup.IXamlType> _xamlTypeCacheByType = new System.Collections.Generic.Dictionary<global::System.Type, global::Microsoft.UI.Xaml.Markup.IXamlType>();
        private System.Collections.Generic.Dictionary<string, global::Microsoft.UI.Xaml.Markup.IXamlMember> _xamlMembers = new System.Collections.Generic.Dictionary<string,global::Microsoft.UI.Xaml.Markup.IXamlMember>();
#pragma warning restore 0169
    }
}
