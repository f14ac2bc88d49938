// Stands in for UniRx.Triggers' pointer observables: a trigger component on the object receives the
// pointer events that the event system sends it and passes them to subscribers.
using System;
using System.Reactive.Subjects;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public abstract class ObservablePointerTrigger : MonoBehaviour
    {
        private readonly Subject<PointerEventData> _subject = new Subject<PointerEventData>();

        internal IObservable<PointerEventData> AsObservable() => _subject;

        protected void Raise(PointerEventData eventData) => _subject.OnNext(eventData);

        private void OnDestroy() => _subject.OnCompleted();
    }

    public class ObservablePointerDownTrigger : ObservablePointerTrigger, IPointerDownHandler
    {
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) => Raise(eventData);
    }

    public class ObservablePointerUpTrigger : ObservablePointerTrigger, IPointerUpHandler
    {
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) => Raise(eventData);
    }

    public class ObservablePointerClickTrigger : ObservablePointerTrigger, IPointerClickHandler
    {
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData) => Raise(eventData);
    }

    public static class ObservableTriggerExtensions
    {
        public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component component) =>
            Trigger<ObservablePointerDownTrigger>(component);

        public static IObservable<PointerEventData> OnPointerUpAsObservable(this Component component) =>
            Trigger<ObservablePointerUpTrigger>(component);

        public static IObservable<PointerEventData> OnPointerClickAsObservable(this Component component) =>
            Trigger<ObservablePointerClickTrigger>(component);

        /// <summary>
        /// A null component throws here, where UniRx returns an empty observable instead.
        /// </summary>
        private static IObservable<PointerEventData> Trigger<T>(Component component) where T : ObservablePointerTrigger
        {
            var trigger = component.GetComponent<T>();
            if (trigger == null) trigger = component.gameObject.AddComponent<T>();
            return trigger.AsObservable();
        }
    }
}
