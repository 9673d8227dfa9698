// Stand-in for Xamarin.Forms' Android platform: Forms.Init gives the real Forms core its platform
// services, and the application activity shows the app's pages on AndroidHost.Phone, rendering a page's
// content where a renderer is registered for it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using AndroidHost;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Android.Content.Context Context { get; private set; }

        public static void Init(Android.Content.Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new AndroidPlatformServices());
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    interface IRenderer
    {
        global::Android.Views.View NativeView { get; }

        void SetElement(VisualElement element, global::Android.Content.Context context);
    }

    public class ViewRenderer<TView, TNativeView> : global::Android.Views.View, IRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        public ViewRenderer() : base(null)
        {
        }

        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }
        global::Android.Views.View IRenderer.NativeView => Control;

        void IRenderer.SetElement(VisualElement element, global::Android.Content.Context context)
        {
            Context = context;
            var old = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    public class FormsApplicationActivity : global::Android.App.Activity
    {
        /// <summary>Shows the app's main page and follows its changes.</summary>
        public void LoadApplication(Application application)
        {
            Application.Current = application;
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Show(application.MainPage);
            };
            Show(application.MainPage);
        }

        /// <summary>
        /// Only a ContentPage's own Content gets a native view here, and only when a renderer is
        /// registered for its type. Xamarin.Forms renders the whole element tree of any page.
        /// </summary>
        void Show(Page page)
        {
            Phone.Current.Page = page;
            Phone.Current.WebView = null;
            var content = (page as ContentPage)?.Content;
            var type = content == null ? null : Registrar.Registered.GetHandlerType(content.GetType());
            if (type == null)
                return;
            var renderer = (IRenderer)Activator.CreateInstance(type);
            renderer.SetElement(content, this);
            Phone.Current.WebView = renderer.NativeView as global::Android.Webkit.WebView;
        }
    }

    /// <summary>Main-thread posts, the platform's name, the loaded assemblies and named font sizes.</summary>
    sealed class AndroidPlatformServices : IPlatformServices, ISystemResourcesProvider
    {
        public bool IsInvokeRequired => false;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        public void BeginInvokeOnMainThread(Action action) => Phone.Current.Post(action, 0);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small or NamedSize.Caption => 12,
            NamedSize.Medium or NamedSize.Body or NamedSize.Subtitle => 16,
            NamedSize.Large => 22,
            NamedSize.Title => 24,
            _ => 14
        };

        /// <summary>
        /// An empty dictionary here, where Xamarin.Forms on Android fills it with its system
        /// styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        /// <summary>
        /// Timers, hashes, named colours, streams, isolated storage, opening URIs, quitting and
        /// native sizes throw NotSupportedException here, while Xamarin.Forms on Android carries
        /// them out.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Color GetNamedColor(string name) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
    }
}
