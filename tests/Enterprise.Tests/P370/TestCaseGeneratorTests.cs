using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Z3;
using UiPath.TestCaseGenerator.Interfaces;
using UiPath.TestCaseGenerator.Models;
using UiPath.TestCaseGenerator.Parsers;
using UiPath.TestCaseGenerator.Services;
using Xunit;

namespace Enterprise.Tests.P370
{
    public class TestCaseGeneratorTests
    {
        private sealed class Config : ITestCaseGenerationConfigService
        {
            private readonly List<TestCaseGenerationUserRequestModel> _requests;
            public Config(List<TestCaseGenerationUserRequestModel> requests) => _requests = requests;
            public List<TestCaseGenerationUserRequestModel> GetRequests() => _requests;
        }

        private static TestCaseGenerationUserRequestModel Rule(string argumentName, string pattern) => new TestCaseGenerationUserRequestModel
        {
            ArgumentNameRegex = argumentName,
            Requests = { new TestCaseGenerationUserRequest { RequestType = TestCaseGenerationRequestType.Regex, RequestData = pattern } }
        };

        [Fact]
        public void Regex_validator_checks_bracket_balance_and_escapes()
        {
            var validator = new SmtRegexValidatorService();

            Assert.True(validator.IsValidRegex(""));
            Assert.True(validator.IsValidRegex("(a[b]{2})"));
            Assert.True(validator.IsValidRegex("\\(a"));
            Assert.False(validator.IsValidRegex("(a]"));
            Assert.False(validator.IsValidRegex("a)"));
            Assert.False(validator.IsValidRegex("(a"));
            Assert.False(validator.IsValidRegex("\\\\(a"));
        }

        [Theory]
        [InlineData("[a-c]{3}\\.x?")]
        [InlineData("(ab)+z")]
        [InlineData("a.c")]
        [InlineData("[0-9]{2,4}")]
        public void Regex_terms_give_strings_that_match_the_pattern(string pattern)
        {
            using var context = new Context();
            var builder = new TestCaseGenerationRegexRequestBuilder(context, new SmtRegexValidatorService());
            var solver = context.MkSolver();
            var text = (SeqExpr)context.MkConst("text", context.StringSort);

            solver.Assert(context.MkInRe(text, builder.BuildRegexExpr(pattern)));

            Assert.Equal(Status.SATISFIABLE, solver.Check());
            Assert.Matches("^" + pattern + "$", solver.Model.Evaluate(text).String);
        }

        [Fact]
        public void Unbalanced_regex_gives_no_term()
        {
            using var context = new Context();

            Assert.Null(new TestCaseGenerationRegexRequestBuilder(context, new SmtRegexValidatorService()).BuildRegexExpr("[a-c"));
        }

        [Fact]
        public void User_requests_go_to_matching_variables_and_the_first_rule_wins()
        {
            var service = new TestCaseGenerationUserRequestService(new Config(new List<TestCaseGenerationUserRequestModel> { Rule("code", "A+"), Rule("^co", "B+") }));
            var code = new SmtVariable { Name = "code", Type = "System.String" };
            var other = new SmtVariable { Name = "other", Type = "System.String" };

            service.AddUserAdvancedRequest(code);
            service.AddUserAdvancedRequest(other);
            new TestCaseGenerationUserRequestService(new Config(null)).AddUserAdvancedRequest(other);

            Assert.Equal("A+", code.AdvancedRequest.Requests[SmtAdvancedRequestType.Regex]);
            Assert.Empty(other.AdvancedRequest.Requests);
        }

        private sealed class Path
        {
            public readonly Context Context = new Context();
            public readonly Solver Solver;
            public readonly SmtGraph Graph = new SmtGraph { StartNode = "n1" };
            public readonly SmtWorkflow Main = new SmtWorkflow { Name = "Main" };
            public readonly SmtNode Node = new SmtNode { Id = "n1", WorkflowName = "Main" };
            public readonly SymbolicExpressionStore Store;
            public readonly SmtSolutionFinder Finder;

            public Path(params TestCaseGenerationUserRequestModel[] rules)
            {
                Solver = Context.MkSolver();
                Store = new SymbolicExpressionStore(Context);
                Graph.Workflows["Main"] = Main;
                Graph.Nodes["n1"] = Node;
                foreach (var (name, type) in new[] { ("name", "System.String"), ("code", "System.String"), ("count", "System.Int32"), ("total", "System.Int64"), ("result", "System.Int32") })
                    Main.Variables[name] = new SmtVariable { Name = name, Type = type };
                Main.InputArguments.AddRange(new[] { "name", "code", "count" });
                Main.InputOutputArguments.Add("total");
                Main.OutputArguments.Add("result");
                var userRequests = new TestCaseGenerationUserRequestService(new Config(rules.ToList()));
                foreach (var variable in Main.Variables.Values)
                    userRequests.AddUserAdvancedRequest(variable);
                Finder = new SmtSolutionFinder(Graph, Solver, Context, Store,
                    (c, s) => new TestCaseGenerationAdvancedRequestsService(c, s, Store, c2 => new TestCaseGenerationRegexRequestBuilder(c2, new SmtRegexValidatorService()), userRequests),
                    new SmtValueTypeBuilder());
            }

            public Expr New(string name) => Store.GetSolverVariable(name, Main, true).Expression;
        }

        [Fact]
        public void A_satisfiable_path_gives_typed_argument_values_and_covers_its_nodes()
        {
            using var path = new PathScope(new Path(Rule("^code$", "[A-C]{2}[0-9]")));
            var (ctx, p) = (path.P.Context, path.P);
            var name = (SeqExpr)p.New("name");
            var code = (SeqExpr)p.New("code");
            var count = (ArithExpr)p.New("count");
            var total = (ArithExpr)p.New("total");
            var result = (ArithExpr)p.New("result");
            var totalOut = (ArithExpr)p.New("total");
            // The first assertion declares the inputs; the path's conditions follow it.
            p.Solver.Assert(ctx.MkAnd(ctx.MkNot(ctx.MkEq(name, ctx.MkString("!"))), ctx.MkNot(ctx.MkEq(code, ctx.MkString("!")))));
            p.Solver.Assert(ctx.MkGt(count, ctx.MkInt(5)), ctx.MkEq(total, ctx.MkInt(2)));
            p.Solver.Assert(ctx.MkEq(totalOut, ctx.MkAdd(total, count)), ctx.MkEq(result, ctx.MkMul(count, ctx.MkInt(2))));
            var visited = new Dictionary<SmtNode, int> { [p.Node] = 1 };
            var covered = new HashSet<SmtNode>();
            var solutions = new HashSet<Dictionary<string, object>>();

            p.Finder.TryFindSolution(p.Node, visited, covered, solutions);
            p.Finder.TryFindSolution(p.Node, visited, covered, solutions);

            var solution = Assert.Single(solutions);
            var countValue = Assert.IsType<int>(solution["count"]);
            Assert.True(countValue > 5);
            Assert.Equal(2L, solution["total"]);
            Assert.Equal(2L + countValue, solution["total_out"]);
            Assert.Equal(countValue * 2, solution["result"]);
            Assert.Matches("^[A-C]{2}[0-9]$", (string)solution["code"]);
            Assert.Matches("^[a-zA-Z0-9]{10,14}$", (string)solution["name"]);
            Assert.Contains(p.Node, covered);
        }

        [Fact]
        public void A_rule_with_a_rejected_pattern_leaves_its_argument_unconstrained()
        {
            using var path = new PathScope(new Path(Rule("^name$", "[a-c")));
            var (ctx, p) = (path.P.Context, path.P);
            p.Solver.Assert(ctx.MkNot(ctx.MkEq((SeqExpr)p.New("name"), ctx.MkString("!"))));
            var solutions = new HashSet<Dictionary<string, object>>();

            p.Finder.TryFindSolution(p.Node, new Dictionary<SmtNode, int> { [p.Node] = 1 }, new HashSet<SmtNode>(), solutions);

            Assert.Matches("^[a-zA-Z0-9]{10,14}$", (string)Assert.Single(solutions)["name"]);
        }

        [Fact]
        public void An_unsatisfiable_path_gives_no_solution()
        {
            using var path = new PathScope(new Path());
            var (ctx, p) = (path.P.Context, path.P);
            var count = (ArithExpr)p.New("count");
            p.Solver.Assert(ctx.MkTrue(), ctx.MkGt(count, ctx.MkInt(5)), ctx.MkLt(count, ctx.MkInt(3)));
            var covered = new HashSet<SmtNode>();
            var solutions = new HashSet<Dictionary<string, object>>();

            p.Finder.TryFindSolution(p.Node, new Dictionary<SmtNode, int> { [p.Node] = 1 }, covered, solutions);

            Assert.Empty(solutions);
            Assert.Empty(covered);
        }

        private sealed class PathScope : IDisposable
        {
            public readonly Path P;
            public PathScope(Path path) => P = path;
            public void Dispose() => P.Context.Dispose();
        }
    }
}
