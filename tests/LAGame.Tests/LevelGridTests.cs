/*
 * Checks that levelGrid.Clone gives a separate copy and that == and != compare the cells'
 * contents.
 */
using LAEngine;
using Xunit;

namespace LAGame.Tests
{
    public class LevelGridTests
    {
        [Fact]
        public void CloneIsACopyThatLaterChangesDoNotReach()
        {
            var grid = new levelGrid();
            grid[15].NullBasedArray[26].CantGet = true;
            levelGrid copy = grid.Clone();
            // The copy is a new object, so equality here comes from matching cells, including the
            // CantGet set before cloning.
            Assert.True(copy == grid);
            Assert.False(copy != grid);

            grid[15].NullBasedArray[26].GridObject = new UseObject();
            // Setting an object on the original afterwards makes the grids unequal, and the copy
            // keeps a null object.
            Assert.True(copy != grid);
            Assert.False(copy == grid);
            Assert.Null(copy[15].NullBasedArray[26].GridObject);
            Assert.True(copy[15].NullBasedArray[26].CantGet);
        }

    }
}
