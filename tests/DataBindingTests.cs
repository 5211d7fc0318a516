/*
 * Binds the test grid to a BindingList of objects and to a DataTable. The tests check that the
 * fixed row shows the column names, that each later row maps to one list item, and that cell
 * writes and edits reach the item. They also check that list changes, the new-row template and
 * Delete add and remove list items. Each list is built fresh because the tests change it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace C1.Win.FlexGrid.Tests
{
    public class DataBindingTests
    {
        /// <summary>
        /// Its two public properties become the Name and Age columns after the fixed column 0.
        /// </summary>
        public class Person
        {
            public string Name { get; set; }
            public int Age { get; set; }
        }

        private static BindingList<Person> People()
        {
            return new BindingList<Person>
            {
                new Person { Name = "Ann", Age = 30 },
                new Person { Name = "Bob", Age = 40 },
                new Person { Name = "Cid", Age = 50 }
            };
        }

        [Fact]
        public void ABindingListShowsItsItemsAndCellsWriteThem()
        {
            var people = People();
            var grid = new TestGrid { DataSource = people };

            // One fixed header row plus three items, and one fixed column plus two properties.
            Assert.Equal(new[] { 4, 3 }, new[] { grid.Rows.Count, grid.Cols.Count });
            Assert.Equal("Name\tAge", grid.GetCellRange(0, 1, 0, 2).Clip);
            // Row 2 is item 1, since the model subtracts the fixed row count from the row index.
            Assert.Equal("Bob", grid.GetCellRange(2, 1).Data);
            CellRange age = grid.GetCellRange(2, 2);
            age.Data = 41;
            Assert.Equal(41, people[1].Age);
            grid.Select(3, 2);
            grid.Type('5');
            // The edited text "52" ends up in the int property Age as the number 52.
            grid.Edit("52");
            Assert.Equal(52, people[2].Age);

            // Adding to the list grows the grid by one row without any call on the grid.
            people.Add(new Person { Name = "Dan" });
            Assert.Equal(5, grid.Rows.Count);
            Assert.Equal("Dan", grid.GetCellRange(4, 1).Data);
        }

        [Fact]
        public void ADataTableShowsItsRowsAndTakesEditsClearsAndNewRows()
        {
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Age", typeof(int));
            table.Rows.Add("Ann", 30);
            table.Rows.Add("Bob", 40);
            table.Rows.Add("Cid", 50);
            var grid = new TestGrid { DataSource = table };
            Assert.Equal(new[] { 4, 3 }, new[] { grid.Rows.Count, grid.Cols.Count });

            // Grid row 1 is table row 0.
            grid.Select(1, 2);
            grid.Type('7');
            grid.Edit("7");
            Assert.Equal(7, table.Rows[0]["Age"]);
            grid.Press(Keys.Delete);
            grid.Press(Keys.Delete);
            // A cleared cell in a DataTable is stored as DBNull.Value, not null.
            Assert.Equal(DBNull.Value, table.Rows[0]["Age"]);

            grid.AllowAddNew = true;
            // Row 4 is the template after three data rows. Leaving it after an edit commits a
            // fourth DataRow, and the grid then has a header, four rows and a new template, six in
            // all.
            grid.Select(4, 1);
            grid.Type('E');
            grid.Edit("Eve");
            grid.Press(Keys.Up);
            Assert.Equal(4, table.Rows.Count);
            Assert.Equal("Eve", table.Rows[3]["Name"]);
            Assert.Equal(6, grid.Rows.Count);
        }

        [Fact]
        public void TheTemplateAddsItemsToTheListAndRemovesUneditedOnes()
        {
            var people = People();
            var grid = new TestGrid { DataSource = people, AllowAddNew = true };
            // Row 4 follows the header and the three items.
            Assert.True(grid.Rows[4].IsNew);

            // Moving onto the template adds an item to the list at once; leaving it unedited, by
            // Up or by Escape, removes it again.
            grid.Select(4, 1);
            Assert.Equal(4, people.Count);
            Assert.Equal(4, grid.Row);
            grid.Press(Keys.Up);
            Assert.Equal(3, people.Count);
            grid.Press(Keys.Down);
            grid.Press(Keys.Escape);
            Assert.Equal(3, people.Count);
            Assert.Equal(5, grid.Rows.Count);

            grid.Press(Keys.Up);
            grid.Press(Keys.Down);
            grid.Type('Z');
            grid.Edit("Zoe");
            grid.Press(Keys.Up);
            Assert.Equal("Zoe", people[3].Name);

            var closed = People();
            // A list that refuses new items gets no template even with AllowAddNew.
            closed.AllowNew = false;
            var closedGrid = new TestGrid { DataSource = closed, AllowAddNew = true };
            Assert.Equal(4, closedGrid.Rows.Count);
            Assert.False(closedGrid.Rows[3].IsNew);
        }

        [Fact]
        public void DeleteRemovesTheSelectedItemsFromTheListWhenItAllowsRemoving()
        {
            var people = People();
            var grid = new TestGrid { DataSource = people, AllowDelete = true, SelectionMode = SelectionModeEnum.Row };
            grid.Select(2, 1);
            grid.Press(Keys.Delete);
            // In Row selection mode, Delete removes the item under grid row 2, Bob, and row 2 then
            // shows Cid.
            Assert.Equal(new[] { "Ann", "Cid" }, people.Select(p => p.Name));
            Assert.Equal("Cid", grid.GetCellRange(2, 1).Data);

            var locked = People();
            // A list that refuses removal keeps all three items.
            locked.AllowRemove = false;
            var lockedGrid = new TestGrid { DataSource = locked, AllowDelete = true, SelectionMode = SelectionModeEnum.Row };
            lockedGrid.Select(2, 1);
            lockedGrid.Press(Keys.Delete);
            Assert.Equal(3, locked.Count);
        }
    }
}
