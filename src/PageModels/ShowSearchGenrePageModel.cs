/*
 * Backs a search of the stored shows by genre. Init starts LoadShowsCommand, which reads every
 * show, gathers the genre list offered in the popup, and fills Shows with the shows of the chosen
 * Genre. IsBusy blocks a second load while one is running.
 */
namespace Seltarel.FX.PageModels {
    using FreshMvvm;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Base.Data;
    using Base.Models;
    using Xamarin.Forms;

    public class ShowSearchGenrePageModel : FreshBasePageModel {
        bool _isBusy;
        string _genre;
        List<string> _availableGenres;
        ObservableCollection<Show> _shows;

        public override void Init(object initData) {
            base.Init(initData);
            IsBusy = false;
            LoadShowsCommand.Execute(null);
        }

        public bool IsBusy {
            get { return _isBusy; }
            set {
                if(_isBusy == value) {
                    return;
                }
                _isBusy = value;
                // Raising LoadShowsCommand makes bindings read the command again, so they pick up
                // its changed can-execute state.
                RaisePropertyChanged(nameof(LoadShowsCommand));
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// The chosen genre; the popup's list sets it.
        /// </summary>
        public string Genre {
            get { return _genre; }
            set {
                if(string.Equals(_genre, value)) {
                    return;
                }
                _genre = value;
                RaisePropertyChanged(nameof(Genre));
            }
        }

        public List<string> AvailableGenres {
            get { return _availableGenres; }
            private set {
                if(Equals(AvailableGenres, value)) {
                    return;
                }
                _availableGenres = value;
                RaisePropertyChanged(nameof(AvailableGenres));
            }
        }

        public ObservableCollection<Show> Shows {
            get { return _shows; }
            private set {
                if(Equals(Shows, value)) {
                    return;
                }
                _shows = value;
                RaisePropertyChanged(nameof(Shows));
            }
        }

        /// <summary>
        /// The genres of a show: its Genres text split at the commas.
        /// </summary>
        static IEnumerable<string> GenresOf(Show show) {
            // A null Genres text counts as empty, and pieces are trimmed with blanks dropped, so
            // "Drama, Comedy,," gives Drama and Comedy.
            return (show.Genres ?? "").Split(',').Select(g => g.Trim()).Where(g => g.Length > 0);
        }

        #region ShowsByGenre Command

        Command _loadShowsCommand;

        public Command LoadShowsCommand => _loadShowsCommand ?? (_loadShowsCommand =
            new Command(async () => await ExecuteLoadShowsCommand(), () => !IsBusy));

        /// <summary>
        /// Reads the genres of the stored shows, each once and in order, then lists the shows of
        /// the chosen genre; with none chosen yet, the first genre is taken.
        /// </summary>
        async Task ExecuteLoadShowsCommand() {
            if(IsBusy) {
                return;
            }

            try {
                IsBusy = true;
                LoadShowsCommand.ChangeCanExecute();

                var database = new App12Database();
                var shows = (await database.GetItemsAsync<Show, string>(s => true, s => s.Name)).ToList();

                // Distinct works on the trimmed names, so a genre used by many shows appears once.
                // Names that differ only in case stay separate.
                AvailableGenres = shows.SelectMany(GenresOf).Distinct().OrderBy(g => g).ToList();
                if(String.IsNullOrEmpty(Genre)) {
                    // With no stored genres, Genre stays null. No show's list contains null, so
                    // Shows ends up empty.
                    Genre = AvailableGenres.FirstOrDefault();
                }

                // The collection is cleared and refilled rather than replaced, so a bound list
                // keeps the same instance.
                if(Shows == null) {
                    Shows = new ObservableCollection<Show>();
                } else {
                    Shows.Clear();
                }

                // Only the show list is walked, so a show appears once even if it names the chosen
                // genre twice.
                foreach(var show in shows.Where(s => GenresOf(s).Contains(Genre))) {
                    Shows.Add(show);
                }
            } finally {
                // The finally block clears IsBusy even when the read throws, so a failed load
                // leaves the command usable.
                IsBusy = false;
                LoadShowsCommand.ChangeCanExecute();
            }
        }
        #endregion
    }
}
