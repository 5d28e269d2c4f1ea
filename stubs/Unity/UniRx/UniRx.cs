// Stand-in for UniRx: reactive properties, subjects and operators, handed on to System.Reactive.
using System;
using System.Collections.Generic;
using UnityEngine;
using Rx = System.Reactive;

namespace UniRx
{
    public readonly struct Unit
    {
        public static Unit Default => default;
    }

    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
    }

    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    public class Subject<T> : IObservable<T>, IObserver<T>, IDisposable
    {
        private readonly Rx.Subjects.Subject<T> _subject = new();

        public void OnNext(T value) => _subject.OnNext(value);
        public void OnError(Exception error) => _subject.OnError(error);
        public void OnCompleted() => _subject.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => _subject.Subscribe(observer);
        public void Dispose() => _subject.Dispose();
    }

    // Emits its current value to each new subscriber, then every change to a different value.
    public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
    {
        private readonly Rx.Subjects.BehaviorSubject<T> _subject;

        public ReactiveProperty() : this(default)
        {
        }

        public ReactiveProperty(T initialValue) => _subject = new Rx.Subjects.BehaviorSubject<T>(initialValue);

        public T Value
        {
            get => _subject.Value;
            set
            {
                if (!EqualityComparer<T>.Default.Equals(_subject.Value, value))
                {
                    _subject.OnNext(value);
                }
            }
        }

        public IDisposable Subscribe(IObserver<T> observer) => _subject.Subscribe(observer);
        public void Dispose() => _subject.OnCompleted();
        public override string ToString() => Value?.ToString() ?? "(null)";
    }

    public sealed class CompositeDisposable : IDisposable
    {
        private readonly Rx.Disposables.CompositeDisposable _inner = new();

        public void Add(IDisposable item) => _inner.Add(item);
        public void Dispose() => _inner.Dispose();
    }

    public static class Disposable
    {
        public static IDisposable Empty => Rx.Disposables.Disposable.Empty;

        public static IDisposable Create(Action disposeAction) => Rx.Disposables.Disposable.Create(disposeAction);
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            System.ObservableExtensions.Subscribe(source, onNext);
    }

    public static class Observable
    {
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) =>
            System.Reactive.Linq.Observable.Where(source, predicate);

        // Hands each value to the frame thread when a frame loop runs; otherwise passes it on at once.
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) =>
            System.Reactive.Linq.Observable.Create<T>(observer => System.ObservableExtensions.Subscribe(source,
                value => Player.RunOnMainThread(() => observer.OnNext(value)),
                error => Player.RunOnMainThread(() => observer.OnError(error)),
                () => Player.RunOnMainThread(observer.OnCompleted)));
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
            }
            else
            {
                gameObject.Destroyed += disposable.Dispose;
            }
            return disposable;
        }
    }
}
