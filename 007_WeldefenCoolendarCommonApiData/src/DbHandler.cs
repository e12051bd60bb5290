using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Text;

using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.CoolendarCommonApi.Data
{
	/// <summary>
	/// 데이터베이스 핸들러의 기본 클래스
	/// 이를 상속한 합성 부품은 각각 개별 DB 제품에 대한 처리를 담당한다.
	/// </summary>
	public abstract class DbHandler : IDbHandler, IDisposable
	{
		/// <summary>
		/// 합성 부품의 디렉터리 경로
		/// </summary>
		public const string DefaultPath = "DbHandlers";

		/// <summary>
		/// DB 연결 개체
		/// </summary>
		private IDbConnection connection;

		/// <summary>
		/// DB 연결 개체를 생성한다.
		/// </summary>
		/// <returns></returns>
		protected abstract IDbConnection CreateConnection();

		/// <summary>
		/// 이름을 매개 변수명으로 바꾼다.
		/// </summary>
		/// <param name="name">이름</param>
		/// <returns>매개 변수명</returns>
		protected abstract string ToParameterName(string name);

		/// <summary>
		/// 테이블 이름을 안전한 형태로 바꾼다.
		/// </summary>
		/// <param name="name">테이블 이름</param>
		/// <returns>안전한 테이블 이름</returns>
		protected abstract string ToSafeTableName(string name);

		/// <summary>
		/// 리터럴 문자열을 LIKE 연산자 인자에 사용할 수 있도록 바꾼다.
		/// </summary>
		/// <param name="value">리터럴 문자열</param>
		/// <returns>LIKE 연산자 인자에 사용할 수 있는 문자열</returns>
		protected abstract string ToLikeLiteral(string value);

		/// <summary>
		/// LIKE 이스케이프 문장을 가져온다.
		/// </summary>
		/// <returns>LIKE 이스케이프 문장</returns>
		protected abstract string GetLikeEscapeExpression();

		/// <summary>
		/// <see cref="Weldefen.CoolendarCommonApi.Data.DbHandler"/> 클래스의 새 인스턴스를 초기화한다.
		/// </summary>
		/// <param name="connectionString">연결 문자열</param>
		public DbHandler(string connectionString)
		{
			if (connectionString == null)
			{
				throw new ArgumentNullException("connectionString");
			}

			// Set before CreateConnection so the override can read it. The override runs before
			// the derived constructor body, so it can rely only on this property, not on fields
			// the derived class sets.
			this.ConnectionString = connectionString;
			this.connection = CreateConnection();

			// DB와 연결한다.
			this.connection.Open();
		}

		/// <summary>
		/// DB의 연결 문자열을 가져온다.
		/// </summary>
		protected string ConnectionString
		{
			get;
			private set;
		}

		/// <summary>
		/// 매개 변수를 생성한다.
		/// </summary>
		/// <param name="dbCommand">DB 명령</param>
		/// <param name="parameterName">매개 변수명</param>
		/// <param name="dbType">저장할 값의 타입</param>
		/// <param name="value">값</param>
		/// <returns>매개 변수</returns>
		protected static IDbDataParameter CreateParameter(
			IDbCommand dbCommand, string parameterName, DbType dbType, object value)
		{
			return CreateParameter(
				dbCommand, parameterName, dbType, value, ParameterDirection.Input);
		}

		/// <summary>
		/// 매개 변수를 생성한다.
		/// </summary>
		/// <param name="dbCommand">DB 명령</param>
		/// <param name="parameterName">매개 변수명</param>
		/// <param name="dbType">저장할 값의 타입</param>
		/// <param name="value">값</param>
		/// <param name="direction">매개 변수의 사용 용도</param>
		/// <returns>매개 변수</returns>
		protected static IDbDataParameter CreateParameter(
			IDbCommand dbCommand, string parameterName, DbType dbType,
			object value, ParameterDirection direction)
		{
			IDbDataParameter parameter = dbCommand.CreateParameter();

			parameter.ParameterName = parameterName;
			parameter.DbType = dbType;
			parameter.Value = value;
			parameter.Direction = direction;

			return parameter;
		}

		/// <summary>
		/// DB 명령을 생성한다.
		/// </summary>
		/// <returns>DB 명령</returns>
		protected IDbCommand CreateCommand()
		{
			return this.connection.CreateCommand();
		}

		/// <summary>
		/// 키워드를 분석하여 검색 식별자를 가져온다.
		/// </summary>
		/// <param name="searchWords">키워드</param>
		/// <returns>검색 식별자</returns>
		protected static IList<string> ParseSearchWords(string searchWords)
		{
			return Filter.ParseSearchWords(searchWords);
		}

		/// <summary>
		/// 정수 컬렉션으로부터 IN 연산자에서 사용가능한 식을 가져온다.
		/// </summary>
		/// <param name="values">정수 식별자 컬렉션</param>
		/// <returns>IN 연산자에서 사용가능한 식</returns>
		protected static string ToInExpression(IEnumerable<int> values)
		{
			StringBuilder expression = new StringBuilder();

			// An empty collection yields an empty string, so callers must handle the no-ID case
			// before writing IN (...). Items are ints, so no quoting is needed: {3, 7, 12} gives
			// "3, 7, 12".
			foreach (int item in values)
			{
				// Every item adds at least one digit, so the builder is empty only before the
				// first item.
				if (expression.Length != 0)
				{
					// 단어 사이에 콤마를 넣는다.
					expression.Append(", ");
				}

				expression.Append(item);
			}

			return expression.ToString();
		}

		/// <summary>
		/// SQL 키워드를 가져온다.
		/// </summary>
		/// <param name="direction">정렬 방향</param>
		/// <returns>SQL 키워드</returns>
		protected static string ToSqlKeyword(ListSortDirection direction)
		{
			switch (direction)
			{
				case ListSortDirection.Ascending:

					return "ASC";

				// Any value other than Ascending, including an undefined enum value, gives DESC.
				default:

					return "DESC";
			}
		}

		/// <summary>
		/// 검색 결과 집합에서 특정 개수의 레코드를 건너 뛴다.
		/// </summary>
		/// <param name="reader">검색 결과 집합</param>
		/// <param name="count">건너 뛸 행 개수</param>
		protected static void SkipRecord(IDataReader reader, int count)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			// A count of zero or less skips nothing. If the rows run out first, the loop stops
			// quietly and the next Read returns false.
			for (int i = 0; i < count; i++)
			{
				if (!reader.Read())
				{
					break;
				}
			}
		}

		/// <summary>
		/// 연결을 해제한다.
		/// </summary>
		public void Close()
		{
			// Closes without disposing, so the connection object stays held until Dispose.
			if (this.connection != null)
			{
				this.connection.Close();
			}
		}

		/// <summary>
		/// <see cref="Weldefen.CoolendarCommonApi.Data.DbHandler"/> 클래스의
		/// 소멸자.
		/// </summary>
		~DbHandler()
		{
			Dispose(false);
		}

		/// <summary>
		/// 사용자가 응용 프로그램에 의해 할당된 리소스를 해제하는 데 사용되는
		/// 관리된 리소스와 관리되지 않는 리소스에 대한 참조를 해제한다.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// <see cref="DbHandler"/>가 사용한
		/// 관리되지 않는 리소스를 해제하고, 관리되는 리소스에 대한 참조를
		/// 해제한다.
		/// </summary>
		/// <param name="disposing">
		/// <c>true</c> 인 경우 관리되지 않는 리소스와 관리되는 리소스를 해제하고,
		/// <c>false</c> 인 경우 관리되지 않는 리소스만 해제한다.
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only reached from Dispose(); the finalizer passes false and leaves the
				// connection alone.
				if (this.connection != null)
				{
					this.connection.Dispose();
					// Cleared so a repeated Dispose or a later Close does nothing. CreateCommand
					// needs the connection, so it cannot be used after this.
					this.connection = null;
				}
			}
		}
	}
}
