/*
 * Pairs a Directory model with the name shown as its column header in the explore grid.
 */
using MissingFiles.Models;

namespace MissingFiles.ViewModels.Explore {
    internal sealed class DirectoryTargetViewModel {
        private readonly Directory _directory;

        public DirectoryTargetViewModel(Directory directory) {
            _directory = directory;
        }

        public Directory Directory {
            get { return _directory; }
        }

        public string Name {
            get { return _directory.Name; }
        }
    }
}
