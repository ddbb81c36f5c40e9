// Stand-in for the FreshMvvm package: the base page model, only the members this app calls, written from its callers.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Xamarin.Forms;

namespace FreshMvvm
{
    public abstract class FreshBasePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Page CurrentPage { get; set; }

        public string CurrentNavigationServiceName { get; set; } = "DefaultNavigationServiceName";

        public virtual void Init(object initData)
        {
        }

        protected virtual void ViewIsAppearing(object sender, EventArgs e)
        {
        }

        protected virtual void ViewIsDisappearing(object sender, EventArgs e)
        {
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }

            var body = property.Body;
            if (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }

            if (!(body is MemberExpression member))
            {
                throw new ArgumentException("The expression must name a property, as in () => Name.", nameof(property));
            }

            RaisePropertyChanged(member.Member.Name);
        }

        // Used by FreshPageModelResolver: ties the page's Appearing and Disappearing events to this model.
        internal void WireEvents(Page page)
        {
            page.Appearing += (sender, e) => ViewIsAppearing(sender, e);
            page.Disappearing += (sender, e) => ViewIsDisappearing(sender, e);
        }
    }
}
