using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

// 有关程序集的一般信息由以下
// 控制。更改这些特性值可修改
// 与程序集关联的信息。
[assembly: AssemblyTitle("CaldeRia")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Example Studio")]
[assembly: AssemblyProduct("CaldeRia")]
[assembly: AssemblyCopyright("Copyright Example Studio 2018")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// 将 ComVisible 设置为 false 使此程序集中的采用
// 类型对 COM 组件不可见。如果需要从 COM 访问此
// 程序集中的类型，请将此类型的 ComVisible
// 特性设置为 true。
[assembly: ComVisible(false)]

//主题特定资源字典所处位置
//(未在页面中找到资源时使用，
//或应用程序资源字典中找到时使用)
[assembly: ThemeInfo(
    ResourceDictionaryLocation.None, //主题特定资源字典所处位置
                                     //(在页面或应用程序资源字典中
                                     // 未找到资源时使用)
    ResourceDictionaryLocation.SourceAssembly //常规资源字典所处位置
                                              //(在页面、应用程序或任何主题特定资源字典中
                                              // 未找到资源时使用)
)]
//版本信息
// 程序集的版本由下面四个值组成: 
//
//      主版本
//      次版本 
//      生成号
//      修订号
//
[assembly: AssemblyVersion("1.0.2.0")]
[assembly: AssemblyFileVersion("1.0.2.0")]
