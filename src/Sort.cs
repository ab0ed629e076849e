/*
 * Sorts a List<T> in place with a top-down merge sort. Each element is cast to ISortable and
 * compared either by the number from SortValue(key) or by the string from SortString(key). The
 * public overload returns at once for lists of zero or one item and hands the full index range to
 * the private recursive overload. Each merge copies its two halves into static buffer lists shared
 * by every call, writes the merged range back into the input, then clears the buffers.
 */
using System;
using System.Collections.Generic;

namespace MonoProtoFramework {
    public static class Sort {
        public enum OrderBy {
            Ascending,
            Descending
        }

        public enum SortType {
            Number,
            String
        }

        /// <summary>
        /// A merge fills these buffers only after both of its recursive calls return, and clears
        /// them when it finishes. They are therefore empty whenever a merge starts. The 4096 is an
        /// initial capacity, not a limit.
        /// </summary>
        private static List<ISortable> leftArray = new List<ISortable>(4096);
        private static List<ISortable> rightArray = new List<ISortable>(4096);

        private static List<int> leftArrayInt = new List<int>(4096);
        private static List<int> rightArrayInt = new List<int>(4096);

        /// <summary>
        /// Every element must cast to ISortable, or the first merge throws InvalidCastException.
        /// The key is passed unchanged to SortValue or SortString.
        /// </summary>
        public static void MergeSort<T>(List<T> input, OrderBy orderBy = OrderBy.Ascending, string key = null, SortType type = SortType.Number) {
            if (input.Count <= 1) {
                return;
            }

            MergeSort<T>(input, 0, input.Count-1, orderBy, key, type);
        }

        private static void MergeSort<T>(List<T> input, int left, int right, OrderBy orderBy, string key, SortType type) {
            if (left < right) {
                // Integer division puts the extra item in the left half. For left 0 and right 4,
                // middle is 2, giving a left run of indexes 0..2 (three items) and a right run of
                // 3..4 (two items).
                int middle = ( left + right ) / 2;

                MergeSort(input, left, middle, orderBy, key, type);
                MergeSort(input, (middle + 1), right, orderBy, key, type);

                int leftRunLength = middle - left + 1;
                for (int i = left; i < ( leftRunLength + left ); i++) {
                    leftArray.Add((ISortable)input[i]);
                }

                int rightRunLength = right - middle;
                for (int i = ( middle + 1 ); i < ( rightRunLength + ( middle + 1 ) ); i++) {
                    rightArray.Add((ISortable)input[i]);
                }

                int indexLeft = 0;
                int indexRight = 0;

                for (int i = left; i < right + 1; i++) {
                    // Once one run is used up, the rest of the other run is copied in order.
                    if (indexLeft == (leftRunLength)) {
                        input[i] = (T)rightArray[indexRight];
                        indexRight++;
                    }
                    else if (indexRight == (rightRunLength)) {
                        input[i] = ((T)leftArray[indexLeft]);
                        indexLeft++;
                    }
                    else if (orderBy == OrderBy.Ascending) {
                        bool comparison = false;
                        switch (type) {
                            case SortType.Number:
                                comparison = leftArray[indexLeft].SortValue(key) > rightArray[indexRight].SortValue(key);
                                break;
                            case SortType.String:
                                // The two-argument string.Compare compares using the current
                                // culture.
                                comparison = string.Compare(leftArray[indexLeft].SortString(key), rightArray[indexRight].SortString(key)) > 0;
                                break;
                        }

                        if (comparison == true) {
                            input[i] = ((T)rightArray[indexRight]);
                            indexRight++;
                        }
                        else {
                            input[i] = ((T)leftArray[indexLeft]);
                            indexLeft++;
                        }
                    }
                    else {
                        // Descending takes the right item only when the left one is strictly
                        // smaller, so ties again keep the left item first.
                        bool comparison = false;
                        switch (type) {
                            case SortType.Number:
                                comparison = leftArray[indexLeft].SortValue(key) < rightArray[indexRight].SortValue(key);
                                break;
                            case SortType.String:
                                comparison = string.Compare(leftArray[indexLeft].SortString(key), rightArray[indexRight].SortString(key)) < 0;
                                break;
                        }

                        if (comparison == true) {
                            input[i] = (T)rightArray[indexRight];
                            indexRight++;
                        }
                        else {
                            input[i] = (T)leftArray[indexLeft];
                            indexLeft++;
                        }
                    }

                }

                // Clearing here leaves the shared buffers empty for the enclosing merge, which
                // fills them after this recursion returns.
                leftArray.Clear();
                rightArray.Clear();

            }



        }


    }
}
