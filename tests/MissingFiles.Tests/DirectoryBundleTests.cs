/*
 * Xunit tests that build a small tree of folders A and B under a fresh temp root and wrap them in
 * a DirectoryBundle. They check merged listings, errors, cancellation, single-file copies and
 * directory copies. The constructor lays out the files and Dispose deletes the whole root.
 * GetDirectoryCopyCommand turns a recursive listing into the entries that a directory copy works
 * from.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using MissingFiles.Configuration;
using MissingFiles.Extensions;
using MissingFiles.IO;
using MissingFiles.Models;
using Xunit;

namespace MissingFiles.Tests {
    public sealed class DirectoryBundleTests : IDisposable {
        /// <summary>
        /// The root has a new Guid per test-class instance, and Xunit creates a new instance for
        /// each test, so tests never share files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly DirectoryBundle _bundle;

        public DirectoryBundleTests() {
            // Only a.txt exists in both A and B. The sub tree, including the empty folder, exists
            // only in A, and other/z.txt only in B.
            WriteFile("A/sub/deep/x.txt", "x");
            WriteFile("A/sub/y.txt", "from A");
            System.IO.Directory.CreateDirectory(Path.Combine(_root, "A/sub/empty"));
            WriteFile("A/b.txt", "b");
            WriteFile("A/a.txt", "a");
            WriteFile("B/other/z.txt", "z");
            WriteFile("B/a.txt", "a");
            _bundle = new DirectoryBundle("bundle", new[] {
                new Models.Directory("A", Path.Combine(_root, "A")),
                new Models.Directory("B", Path.Combine(_root, "B")) });
        }

        public void Dispose() {
            System.IO.Directory.Delete(_root, recursive: true);
        }

        [Fact]
        public void ConfiguredBundleListsItsRootMerged() {
            string missingPath = Path.Combine(_root, "missing");
            // The configuration adds one directory with no Path and one whose Path does not exist,
            // besides A and B.
            WriteFile("MissingFiles.xml", string.Format(
                "<MissingFilesConfiguration><DirectoryBundles><DirectoryBundle Name=\"Docs\"><Directories>" +
                "<Directory Name=\"A\" Path=\"{0}\" /><Directory Name=\"NoPath\" />" +
                "<Directory Name=\"B\" Path=\"{1}\" /><Directory Name=\"Missing\" Path=\"{2}\" />" +
                "</Directories></DirectoryBundle></DirectoryBundles></MissingFilesConfiguration>",
                Path.Combine(_root, "A"), Path.Combine(_root, "B"), missingPath));

            MissingFilesConfiguration configuration = MissingFilesConfiguration.Load(Path.Combine(_root, "MissingFiles.xml"));
            DirectoryBundle bundle = DirectoryBundle.FromConfiguration(configuration.DirectoryBundles.Single());
            MergedDirectoryContents contents = bundle.GetMergedDirectoryContents("", recursive: false);

            // The directory with no Path is left out of the bundle, but the missing one is kept.
            Assert.Equal(new[] { "A", "B", "Missing" }, bundle.Directories.Select(current => current.Name));
            // Folders are expected before files, each group sorted by name. a.txt lists both A and
            // B as the directories that hold it.
            Assert.Equal(new[] { "other:B", "sub:A", "a.txt:A,B", "b.txt:A" }, contents.Entries.Select(current =>
                current.RelativePath + ":" + string.Join(",", current.AvailableInDirectories.Select(directory => directory.Name))));
            Assert.IsType<DirectoryEntry>(contents.Entries[0]);
            Assert.IsType<FileEntry>(contents.Entries[2]);
            // The missing root yields exactly one error message, while the listing of the others
            // still succeeds.
            string errorMessage = Assert.Single(contents.ErrorMessages);
            Assert.StartsWith(string.Format("Could not access path '{0}': ", missingPath), errorMessage);
        }

        [Fact]
        public void SubdirectoryOfOneDirectoryListsWithoutError() {
            // The path has a separator on both ends, yet the entries are expected as plain "sub"
            // paths such as sub/deep.
            MergedDirectoryContents contents = _bundle.GetMergedDirectoryContents(
                (Path.DirectorySeparatorChar + "sub" + Path.DirectorySeparatorChar).AsPath(), recursive: false);

            Assert.Equal(new[] { "deep", "empty", "y.txt" }.Select(name => Path.Combine("sub", name)),
                contents.Entries.Select(current => current.RelativePath));
            // B has no sub folder, yet no error is expected: a subfolder missing from one
            // directory is not treated like a missing root.
            Assert.All(contents.Entries, current => Assert.Equal("A", current.AvailableInDirectories.Single().Name));
            Assert.Empty(contents.ErrorMessages);
            Assert.Equal("", ((string) null).AsPath());
        }

        [Fact]
        public void CancelledListingThrows() {
            // The token is already cancelled, so the listing must throw OperationCanceledException
            // or a type derived from it.
            CancellationToken? cancelToken = new CancellationToken(canceled: true);

            Assert.ThrowsAny<OperationCanceledException>(
                () => _bundle.GetMergedDirectoryContents("", recursive: false, cancelToken: cancelToken));
        }

        [Fact]
        public void FileCopyCreatesFolderAndReportsAllBytes() {
            // 150000 bytes is more than two 64 KiB blocks, so more than one progress event is
            // expected. B has no sub folder, so the copy must create it.
            byte[] content = Enumerable.Range(0, 150000).Select(current => (byte) current).ToArray();
            File.WriteAllBytes(Path.Combine(_root, "A/sub/big.bin"), content);
            List<FileCopyProgressEventArgs> progress = new List<FileCopyProgressEventArgs>();

            ObservableFileCopy copy = _bundle.GetFileCopyCommand(
                Path.Combine("sub", "big.bin"), _bundle.Directories[0], _bundle.Directories[1]);
            copy.ProgressChanged += (sender, e) => progress.Add(e);
            copy.Execute();

            Assert.Equal(content, File.ReadAllBytes(Path.Combine(_root, "B/sub/big.bin")));
            Assert.True(progress.Count > 1);
            Assert.Equal(content.Length, progress.Last().CopiedBytesCount);
            Assert.Equal(content.Length, progress.Last().TotalBytesCount);
        }

        [Fact]
        public void DirectoryCopyCreatesDirectoriesAndCopiesOnlyMissingFiles() {
            // B gets its own y.txt before the listing is made, so y.txt is found in both
            // directories and is not copied. Only deep/x.txt is copied, which gives a
            // TotalFilesCount of 1.
            WriteFile("B/sub/y.txt", "from B");
            List<string> errorMessages = new List<string>();
            List<MultiFileCopyProgressEventArgs> progress = new List<MultiFileCopyProgressEventArgs>();

            ObservableDirectoryCopy copy = GetDirectoryCopyCommand("sub", _bundle.Directories[1]);
            copy.ErrorOccured += (sender, e) => errorMessages.Add(e.ErrorMessage);
            copy.ProgressChanged += (sender, e) => progress.Add(e);
            copy.Execute();

            // The empty folder has no files but must still be created in B.
            Assert.True(System.IO.Directory.Exists(Path.Combine(_root, "B/sub/empty")));
            Assert.Equal("x", File.ReadAllText(Path.Combine(_root, "B/sub/deep/x.txt")));
            Assert.Equal("from B", File.ReadAllText(Path.Combine(_root, "B/sub/y.txt")));
            Assert.Empty(errorMessages);
            Assert.Equal(1, progress.Last().TotalFilesCount);
        }

        [Fact]
        public void FailedCopyIsReportedAndOthersComplete() {
            List<string> errorMessages = new List<string>();
            ObservableDirectoryCopy copy = GetDirectoryCopyCommand("sub", _bundle.Directories[1]);
            // The source file is deleted after the command was built from the listing, so the copy
            // of x.txt fails when it runs.
            File.Delete(Path.Combine(_root, "A/sub/deep/x.txt"));

            copy.ErrorOccured += (sender, e) => errorMessages.Add(e.ErrorMessage);
            copy.Execute();

            // The error text starts with the destination path and a colon. The copy of y.txt still
            // goes ahead and writes "from A".
            Assert.StartsWith(Path.Combine(_root, "B", "sub", "deep", "x.txt") + ": ", Assert.Single(errorMessages));
            Assert.Equal("from A", File.ReadAllText(Path.Combine(_root, "B/sub/y.txt")));
        }

        [Fact]
        public void CancelledFileCopyLeavesNoDestination() {
            // The handler cancels on the first event, so exactly one event fires and the partial
            // destination file is deleted.
            File.WriteAllBytes(Path.Combine(_root, "A/big.bin"), new byte[200000]);
            ObservableFileCopy copy = _bundle.GetFileCopyCommand("big.bin", _bundle.Directories[0], _bundle.Directories[1]);
            int progressCount = 0;
            copy.ProgressChanged += (sender, e) => {
                progressCount++;
                copy.Cancel();
            };

            copy.Execute();

            Assert.Equal(1, progressCount);
            Assert.False(File.Exists(Path.Combine(_root, "B/big.bin")));
        }

        [Fact]
        public void FileCopyFailingPartwayLeavesNoDestination() {
            File.WriteAllBytes(Path.Combine(_root, "A/big.bin"), new byte[200000]);
            ObservableFileCopy copy = _bundle.GetFileCopyCommand("big.bin", _bundle.Directories[0], _bundle.Directories[1]);
            // The exception thrown from the first progress event escapes Execute, and the catch
            // there removes the partly written file.
            copy.ProgressChanged += (sender, e) => { throw new IOException("failed"); };

            Assert.Throws<IOException>(() => copy.Execute());

            Assert.False(File.Exists(Path.Combine(_root, "B/big.bin")));
        }

        /// <summary>
        /// Lists relativePath recursively and puts an entry for that folder itself, found only in
        /// A, in front of the listing. This lets the copy create the folder in the target.
        /// </summary>
        private ObservableDirectoryCopy GetDirectoryCopyCommand(string relativePath, Models.Directory targetDirectory) {
            MergedDirectoryContents contents = _bundle.GetMergedDirectoryContents(relativePath, recursive: true);
            FileSystemEntry ownEntry = new DirectoryEntry(relativePath, new[] { _bundle.Directories[0] });
            return _bundle.GetDirectoryCopyCommand(new[] { ownEntry }.Concat(contents.Entries).ToArray(), targetDirectory);
        }

        private void WriteFile(string relativePath, string content) {
            string path = Path.Combine(_root, relativePath);
            // Parent folders are created first because File.WriteAllText does not create them.
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }
    }
}
